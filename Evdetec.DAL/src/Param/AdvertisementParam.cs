/*
 * Data contract for one advertisement entry; every member is a string, so ids, links and the ttl
 * value travel as text and nothing here parses or checks them.
 */
using System.Runtime.Serialization;
using Evdetec.DAL.Attributes;

namespace Evdetec.DAL.Param
{
    [DataContract]
    [AppendToSerializator]
    public class AdvertisementParam
    {
        [DataMember(Name = "id_add")]
        public string AddId { get; set; }

        /// <summary>
        /// DueTo is written under the key ttl, the same key GetAdvertisementRequestParam sends for
        /// its own DueTo.
        /// </summary>
        [DataMember(Name = "ttl")]
        public string DueTo { get; set; }

        [DataMember (Name = "home_page_link")]
        public string HomePageLink { get; set; }

        [DataMember(Name = "id_region")]
        public string RegionId { get; set; }

        [DataMember(Name = "screen_add_link")]
        public string ScreenAddLink { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }
    }
}
