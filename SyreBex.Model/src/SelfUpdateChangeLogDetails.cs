/*
 * Holds a bindable change-log entry: component name, version, default language name, code, and a
 * string-to-string Feature dictionary. The string fields start empty rather than null. Each setter
 * assigns its field and then calls OnPropertyChanged with the property's name as a literal, so it
 * notifies on every assignment, even when the new value equals the old one.
 */
using SyreBex.Common.Mvvm;
using System;
using System.Collections.Generic;

namespace SyreBex.Model
{
    public class SelfUpdateChangeLogDetails : BindableBase
    {
        private string _componentName = "";
        public string ComponentName
        {
            get
            {
                return this._componentName;
            }
            set
            {
                this._componentName = value;
                // The literal must match the property name exactly. Renaming the property without
                // updating this string leaves bindings listening for a name that is never raised.
                this.OnPropertyChanged("ComponentName");
            }
        }
        private string _version = "";
        public string Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
                this.OnPropertyChanged("Version");
            }
        }
        private string _defaultLanguageName = "";
        public string DefaultLanguageName
        {
            get
            {
                return this._defaultLanguageName;
            }
            set
            {
                this._defaultLanguageName = value;
                this.OnPropertyChanged("DefaultLanguageName");
            }
        }
        private string _code = "";
        public string Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
                this.OnPropertyChanged("Code");
            }
        }
        /// <summary>
        /// Starts as an empty dictionary, not null. Only replacing the whole dictionary raises a
        /// notification; adding or removing entries on the existing instance does not pass through
        /// this setter.
        /// </summary>
        private Dictionary<string, string> _feature = new Dictionary<string, string>();
        public Dictionary<string, string> Feature
        {
            get
            {
                return this._feature;
            }
            set
            {
                this._feature = value;
                this.OnPropertyChanged("Feature");
            }
        }
    }
}
