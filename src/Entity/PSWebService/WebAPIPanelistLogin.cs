/*
 * Declares serializable payloads for mobile and web panelist calls: a registration request
 * wrapping a Panelist, login and user-validity responses derived from WSBaseEntity, and a city
 * item used in the validity response's list.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity.PSWebService
{
    [Serializable()]
    public class MobileAPIRegistration
    {
        /// <summary>
        /// Nullable, so an unset value stays null and is kept apart from an explicit false.
        /// </summary>
        public Nullable<bool> ISQualityFollup { get; set; }
        public int PanelistCampaignID { get; set; }
        public int LanguageId { get; set; }
        /// <summary>
        /// The property keeps the spelling Panalist; serialized output uses that name.
        /// </summary>
        public Panelist Panalist { get; set; }
        public string ISDCode { get; set; }
        public string CountryCode { get; set; }
        public string TandCLink { get; set; }
        public string PPLink { get; set; }
        public string FBLink { get; set; }
        /// <summary>
        /// An unset maximum length stays at zero.
        /// </summary>
        public int MobileNumberMaxLength { get; set; }
    }
    [Serializable()]
    public class WebAPIPanelistLogin : WSBaseEntity 
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PanelistSessionID { get; set; }
        public string ISDCode { get; set; }
        public string CountryCode { get; set; }
        public string TandCLink { get; set; }
        public string PPLink { get; set; }
        public string FBLink { get; set; }
        /// <summary>
        /// Login repeats the ISD code, country code, links and length limit carried by the
        /// registration payload.
        /// </summary>
        public int MobileNumberMaxLength { get; set; }
    }

    [Serializable()]
    public class WebAPIIsValidUser : WSBaseEntity 
    {
        public int MobileNumberMaxLength { get; set; }
        public string TandCLink { get; set; }
        public string PPLink { get; set; }
        /// <summary>
        /// The city list is null until assigned, not an empty list.
        /// </summary>
        public List<City> CityList { get; set; }
    }

    [Serializable()]
    public class City
    {
        public int CityAnsID { get; set; }
        public string CityName { get; set; }
    }
}
