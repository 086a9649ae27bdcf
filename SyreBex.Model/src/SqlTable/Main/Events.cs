/*
 * Defines data classes for a reported event, its common properties and its common identifiers.
 * Every property wraps a private field, and all string fields have initializers, so unset string
 * members read as empty or fixed defaults rather than null.
 */
namespace SyreBex.Model.SqlTable.Main
{
    public class EventCommonProperties
    {
        /// <summary>
        /// Each underscore-prefixed public property reads and writes the private field with the
        /// same name minus the underscore.
        /// </summary>
        public string _rom_ver { get { return rom_ver; } set { rom_ver = value; } }
        public string _emui_ver { get { return emui_ver; } set { emui_ver = value; } }
        public string _model { get { return model; } set { model = value; } }
        public string _mcc { get { return mcc; } set { mcc = value; } }
        public string _mnc { get { return mnc; } set { mnc = value; } }
        public string _package_name { get { return package_name; } set { package_name = value; } }
        public string _app_ver { get { return app_ver; } set { app_ver = value; } }
        public string _lib_ver { get { return lib_ver; } set { lib_ver = value; } }
        public string _channel { get { return channel; } set { channel = value; } }
        public string _lib_name { get { return lib_name; } set { lib_name = value; } }
        /// <summary>
        /// Starts as true until assigned.
        /// </summary>
        public bool _oaid_tracking_flag { get { return oaid_tracking_flag; } set { oaid_tracking_flag = value; } }

        private string rom_ver = "";
        private string emui_ver = "";
        private string model = "";
        private string mcc = "";
        private string mnc = "";
        /// <summary>
        /// This is the only field here with a non-empty string default; every other string starts
        /// empty.
        /// </summary>
        private string package_name = "HiCloudPC";
        private string app_ver = "";
        private string lib_ver = "";
        private string channel = "";
        private string lib_name = "";
        private bool oaid_tracking_flag = true;
    }

    public class Events
    {
        public string type { get { return _type; } set { _type = value; } }
        public long eventtime { get { return _eventtime; } set { _eventtime = value; } }
        /// <summary>
        /// Named Event in PascalCase because event is a C# keyword and cannot be a plain
        /// identifier.
        /// </summary>
        public string Event { get { return _event; } set { _event = value; } }
        public string event_session_name { get { return _event_session_name; } set { _event_session_name = value; } }
        public string first_session_event { get { return _first_session_event; } set { _first_session_event = value; } }
        /// <summary>
        /// Held as a string, so any structured properties have to be turned into text before
        /// assignment.
        /// </summary>
        public string properties { get { return _properties; } set { _properties = value; } }

        /// <summary>
        /// type starts with a fixed non-empty value; the other strings start empty and eventtime
        /// starts at 0.
        /// </summary>
        private string _type = "oper";
        private long _eventtime;
        private string _event = "";
        private string _event_session_name = "";
        private string _first_session_event = "";
        private string _properties = "";
    }


    public class Events_Common
    {
        /// <summary>
        /// All identifier fields default to empty strings, so an unset member reads as an empty
        /// string, not null.
        /// </summary>
        public string androidid { get { return _androidid; } set { _androidid = value; } }
        public string imei { get { return _imei; } set { _imei = value; } }
        public string uuid { get { return _uuid; } set { _uuid = value; } }
        public string oaid { get { return _oaid; } set { _oaid = value; } }
        public string upid { get { return _upid; } set { _upid = value; } }
        public string sn { get { return _sn; } set { _sn = value; } }
        public string properties { get { return _properties; } set { _properties = value; } }
        public string events_global_properties { get { return _events_global_properties; } set { _events_global_properties = value; } }

        private string _androidid = "";
        private string _imei = "";
        private string _uuid = "";
        private string _oaid = "";
        private string _upid = "";
        private string _sn = "";
        private string _properties = "";
        private string _events_global_properties = "";
    }
}
