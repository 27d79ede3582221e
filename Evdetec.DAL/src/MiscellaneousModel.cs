/*
 * Wraps the advertisement, region and user requests. Each method builds a request param, runs a
 * link with the current session id, and then reads the link's Response and ResponseParam. An
 * unsuccessful Response is reported as false, null, an empty sequence or a zero count rather than
 * as an exception. Only AddAdvertisements catches ErrorRequestException, and it turns known server
 * detail messages into user-facing exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdetec.DAL.Exceptions;
using Evdetec.DAL.Links;
using Evdetec.DAL.Param;
using Evdetec.DAL.Requests.Params;
using JetBrains.Annotations;

namespace Evdetec.DAL
{
    public class MiscellaneousModel : ModelBase
    {
        /// <summary>
        /// Returns the advertisements the server sends back on success, or an empty array when the
        /// result is not valid.
        /// </summary>
        public IEnumerable<AdvertisementParam> AddAdvertisements(AdvertisementParam[] advertisements)
        {
            var link = new AddAdvertisementLink(DAL);
            var param = new AddUpdateDelAdvertisementRequestParam
                             {
                                 Advertisements = advertisements
                             };
            try
            {
                link.Execute(SessionManager.SessionId, param);
            }
            catch (ErrorRequestException exception)
            {
                // Matches the server's detail text exactly, so any change in wording falls through
                // to the default case.
                switch (exception.DetailErrMsg)
                {
                    case "Can't find mandatory SCREEN_ADD_LINK parameter.":
                        throw new Exception("You have written invalid Banner Link!");
                    case "Can't find TBL_ADVERTISEMENT mandatory parameter.":
                        throw new Exception("Some problem appears.");
                    case "Can't find mandatory HOME_PAGE_LINK parameter.":
                        throw new Exception("You have written invalid Homepage Link!");
                    case "Can't find mandatory ID_REGION parameter.":
                        throw new Exception("You haven't selected Region!");
                    case "Invalid ID_REGION value.":
                        throw new Exception("You have selected invalid Region!");
                    case "TTL parameter should be in future only.":
                        throw new Exception("Due To must be set in future!");
                    // Unknown messages are rethrown as a plain Exception carrying the detail text,
                    // so every branch of this catch surfaces Exception rather than
                    // ErrorRequestException.
                    default:
                        throw new Exception(exception.DetailErrMsg);
                }
            }

            if (link.Response.IsSuccessfull())
            {
                return link.ResponseParam.Advertisements;
            }

            return new AdvertisementParam[0];
        }

        /// <summary>
        /// Reports only whether the result was valid, and exceptions from Execute are not caught
        /// here.
        /// </summary>
        public bool DeleteAdvertisements(AdvertisementParam[] advertisements)
        {
            var link = new DeleteAdvertisementLink(DAL);
            var param = new AddUpdateDelAdvertisementRequestParam
            {
                Advertisements = advertisements
            };
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends an empty query and keeps just the first advertisement returned, or null when none
        /// came back or the request failed.
        /// </summary>
        public AdvertisementParam GetAdvertisement()
        {
            var link = new GetAdvertisementLink(DAL);
            var param = new GetAdvertisementRequestParam();
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Advertisements != null)
            {
                return link.ResponseParam.Advertisements.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Pages through advertisements, sending limit and offset as decimal strings. Count gets
        /// the server's total, not the page size, and is 0 on failure. A null dueTo leaves that
        /// filter unset in the request.
        /// </summary>
        [NotNull]
        public IEnumerable<AdvertisementParam> GetAdvertisements(uint limit, uint offset, out uint count, string sortName, string sortDirection, string dueTo = null)
        {
            var link = new GetAdvertisementLink(DAL);
            var param = new GetAdvertisementRequestParam
                            {
                                DueTo = dueTo,
                                Limit = limit.ToString(),
                                Offset = offset.ToString(),
                                SortDirection = sortDirection, 
                                SortParam = sortName
                            };

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                count = link.ResponseParam.Count;
                // A successful reply without advertisements still yields a non-null empty array,
                // which keeps the NotNull contract.
                return link.ResponseParam.Advertisements ?? new AdvertisementParam[0];
            }

            count = 0;
            return new AdvertisementParam[0];
        }

        /// <summary>
        /// Asks for at most count advertisements, then trims the reply to the server's data_limit.
        /// For example, count 5 with a reply limit of 3 returns three items, and a limit of 0
        /// returns none.
        /// </summary>
        [NotNull]
        public IEnumerable<AdvertisementParam> GetAdvertisements(uint count)
        {
            var link = new GetAdvertisementLink(DAL);
            var param = new GetAdvertisementRequestParam
            {
                Limit = count.ToString(),
            };

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Advertisements != null)
            {
                return link.ResponseParam.Advertisements.Take((int) link.ResponseParam.Limit).ToArray();
            }

            return new AdvertisementParam[0];
        }

        /// <summary>
        /// Sends no request param, and a failed request or a missing region list gives an empty
        /// array.
        /// </summary>
        public IEnumerable<RegionParam> GetRegions()
        {
            var link = new GetRegionLink(DAL);
            link.Execute(SessionManager.SessionId, null);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Regions != null)
            {
                return link.ResponseParam.Regions;
            }

            return new RegionParam[0];
        }

        /// <summary>
        /// Pages through users like GetAdvertisements. When searchData is given, its fields become
        /// filters, and any null field leaves that filter null.
        /// </summary>
        [NotNull]
        public IEnumerable<UserParam> GetUsers(uint limit, uint offset, out uint count, string sortName = null, string sortDirection = null, UserParam searchData = null)
        {
            var link = new GetUsersLink(DAL);
            var param = new GetUsersRequestParam
                            {
                                Limit = limit.ToString(), Offset = offset.ToString(), SortParam = sortName, SortDirection = sortDirection
                            };

            if (searchData != null)
            {
				param.UserId = searchData.UserId;
				param.UserLogin = searchData.UserLogin;
                param.UserRoleId = searchData.UserRoleId;
                param.UserStateId = searchData.UserStateId;
                param.CompanyName = searchData.CompanyName;
                param.ValidDate = searchData.ValidDate;
                // The user's license TTL is sent as the due-to filter.
                param.DueTo = searchData.TtlLicense;
                param.MemoryValue = searchData.MemoryValue;
            }

            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                count = link.ResponseParam.Count;
                // A null user list on success becomes an empty list, so the result is never null.
                return link.ResponseParam.Users ?? new List<UserParam>(0);
            }

            count = 0;
            return Enumerable.Empty<UserParam>();
        }

        /// <summary>
        /// Follows the same pattern as DeleteAdvertisements, using the update link.
        /// </summary>
        public bool UpdateAdvertisements(AdvertisementParam[] advertisements)
        {
            var link = new UpdateAdvertisementLink(DAL);
            var param = new AddUpdateDelAdvertisementRequestParam
            {
                Advertisements = advertisements
            };
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends all given users in one request and returns only whether the server reported
        /// success.
        /// </summary>
        public bool UpdateUsersData(UserParam[] users)
        {
            var link = new UpdateUserDataLink(DAL);
            var param = new UpdateUserDataRequestParam {Users = users};
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull())
            {
                return true;
            }

            return false;
        }
    }
}
