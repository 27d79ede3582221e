/*
 * One flat payload type shared by every reply, where each command fills only the members its reply
 * carries and the rest stay null or zero. Members are bound by their DataContract names, with
 * KeyParam declared as a known type. The key and user lists go through ObjectToListConverter when
 * Newtonsoft.Json reads them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Evdetec.DAL.Param;
using Newtonsoft.Json;

namespace Evdetec.DAL.Responses
{
	[DataContract]
	[KnownType(typeof (KeyParam))]
	public class ResponseParam
	{
		/// <summary>
		/// Total number of matching records, which the model methods copy into their count outputs
		/// for paging.
		/// </summary>
		[DataMember(Name = "data_count")]
		public uint Count;

		/// <summary>
		/// Page size the server applied. GetUnits returns it through its ref parameter, and one
		/// GetAdvertisements overload trims its result to it.
		/// </summary>
		[DataMember(Name = "data_limit")]
		public uint Limit;

		[DataMember(Name = "session_state")]
		public string SessionState;

		/// <summary>
		/// Filled by the advertisement commands. It can be null even on success, and the callers
		/// guard against that.
		/// </summary>
		[DataMember(Name = "advertisement")]
		public AdvertisementParam[] Advertisements { get; set; }

		[DataMember(Name = "build_date")]
		public string BuildDate { get; set; }

		[DataMember(Name = "contact")]
		public ContactParam[] Contacts { get; set; }

		[DataMember(Name = "date")]
		public string Date { get; set; }

		[DataMember(Name = "detail_err_msg")]
		public string DetailErrMsg { get; set; }

		[DataMember(Name = "err_msg")]
		public string ErrMsg { get; set; }

		[DataMember(Name = "id_err_msg")]
		public int ErrMsgId { get; set; }

		[DataMember(Name = "feature_product")]
		public FeatureProductData FeatureProduct { get; set; }

		[DataMember(Name = "feature")]
		public FeatureData[] Features { get; set; }

		[DataMember(Name = "id_file")]
		public string FileId { get; set; }

		[DataMember(Name = "file")]
		public FileParam[] Files { get; set; }

		[DataMember(Name = "id_filesharing_type")]
		public string FilesharingTypeId { get; set; }

		[DataMember(Name = "guid_tail")]
		public string GuidTail { get; set; }

		/// <summary>
		/// Not serialized. It is derived from ErrMsg, so an empty or absent message reads as no
		/// error even when ErrMsgId is set.
		/// </summary>
		public bool IsHasError
		{
			get
			{
				return !String.IsNullOrEmpty(ErrMsg);
			}
		}

		[DataMember(Name = "id_key")]
		public string KeyId { get; set; }

		[DataMember(Name = "id_key_type")]
		public string KeyTypeId { get; set; }

		[DataMember(Name = "key")]
		[JsonConverter(typeof (ObjectToListConverter<DongleParam>))]
		public List<DongleParam> Keys { get; set; }

		[DataMember(Name = "id_license_type")]
		public string LicenseTypeId { get; set; }

		[DataMember(Name = "user_login")]
		public string Login { get; set; }

		[DataMember(Name = "original_file_name")]
		public string OriginalFileName { get; set; }

		[DataMember(Name = "reg_time")]
		public string RegTime { get; set; }

		[DataMember(Name = "region")]
		public RegionParam[] Regions { get; set; }

		[DataMember(Name = "id_user_role")]
		public string RoleId { get; set; }

		[DataMember(Name = "id_user_state")]
		public string State { get; set; }

		[DataMember(Name = "unit")]
		public UnitParam[] Unit { get; set; }

		[DataMember(Name = "id_user")]
		public string UserId { get; set; }

		[DataMember(Name = "user_data")]
		[JsonConverter(typeof (ObjectToListConverter<UserParam>))]
		public List<UserParam> Users { get; set; }

		[DataMember(Name = "version")]
		public string Version { get; set; }

		[DataMember(Name = "is_valid")]
		public string IsValid { get; set; }
	}
}
