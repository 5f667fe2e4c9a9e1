/*
 * Describes a user role as a serializable BaseEntity subclass holding a name, description, email,
 * landing page and two free-form strings for module ids and template category, all stored without
 * validation.
 */
using System;
using System.Collections.Generic;
namespace PMSBL.Entity
{
    #region class Role
    [Serializable]
    public class Role : BaseEntity
    {

        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _email = string.Empty;
        private string _landingPage = string.Empty;
        private List<Module> _roleModule = new List<Module>();

        public string RoleName
        {

            get { return _name; }
            set { _name = value; }

        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }
        public string LandingPage
        {
            get { return _landingPage; }
            set { _landingPage = value; }
        }

        /// <summary>
        /// These auto-properties default to null, whereas the field-backed strings above start
        /// empty.
        /// </summary>
        public string ModuleIds { get; set; }
        public string TemplateCategory { get; set; }
    }
    #endregion
}
