/*
 * Log record data object derived from BaseModel, and each property wraps a private field. Most
 * fields start null or 0, except that Model starts as "Windows" and TraceEndFlag and
 * IsMaintenanceLog start at 1.
 */
using System;

namespace SyreBex.Model.SqlTable.Main
{
    public class UserLog : BaseModel
    {
        /// <summary>
        /// Time is kept as a string, so its format is whatever the caller writes.
        /// </summary>
        public string Time { get { return _time; } set { _time = value; } }
        public string Action { get { return _action; } set { _action = value; } }
        public string UserId { get { return _userid; } set { _userid = value; } }
        public string DevId { get { return _devid; } set { _devid = value; } }
        public string Code { get { return _code; } set { _code = value; } }
        public string Info { get { return _info; } set { _info = value; } }
        public string Extend { get { return _extend; } set { _extend = value; } }
        public string TraceId { get { return _traceid; } set { _traceid = value; } }
        /// <summary>
        /// UseTime and StartTime are doubles, so fractional values are kept.
        /// </summary>
        public double UseTime { get { return _usetime; } set { _usetime = value; } }
        public double StartTime { get { return _starttime; } set { _starttime = value; } }
        public string Model { get { return _model; } set { _model = value; } }
        public string Romversion { get { return _romversion; } set { _romversion = value; } }
        public string Appversion { get { return _appversion; } set { _appversion = value; } }
        /// <summary>
        /// Request and response sizes are strings rather than numbers.
        /// </summary>
        public string Reqsize { get { return _reqsize; } set { _reqsize = value; } }
        public string Rspsize { get { return _rspsize; } set { _rspsize = value; } }
        public int Logversion { get { return _logversion; } set { _logversion = value; } }
        /// <summary>
        /// Starts at 1 from its field initializer rather than 0.
        /// </summary>
        public int TraceEndFlag { get { return _traceendflag; } set { _traceendflag = value; } }
        public string CurModule { get { return _curModule; } set { _curModule = value; } }
        public string Actiontype { get { return _actiontype; } set { _actiontype = value; } }
        public string NextModule { get { return _nextModule; } set { _nextModule = value; } }
        public string CountryCode { get { return _countryCode; } set { _countryCode = value; } }
        /// <summary>
        /// ResidenceTime is a long, unlike the double timing fields above.
        /// </summary>
        public long ResidenceTime { get { return _residenceTime; } set { _residenceTime = value; } }
        public string OprType { get { return _oprType; } set { _oprType = value; } }
        public int IsMaintenanceLog { get { return _isMaintenanceLog; } set { _isMaintenanceLog = value; } }

        /// <summary>
        /// Model is the only string field with a value before assignment; every other string starts
        /// null.
        /// </summary>
        private string _model = "Windows";

        private string _time;
        private string _action;
        private string _userid;
        private string _devid;
        private string _code;
        private string _info;
        private string _extend;
        private string _traceid;
        private double _usetime;
        private double _starttime;
        private string _romversion;
        private string _appversion;
        private string _reqsize;
        private string _rspsize;
        private int _logversion;
        private int _traceendflag = 1;
        private string _curModule;
        private string _actiontype;
        private string _nextModule;
        private string _countryCode;
        private long _residenceTime;
        private string _oprType;
        /// <summary>
        /// Like TraceEndFlag, this flag starts at 1 rather than 0.
        /// </summary>
        private int _isMaintenanceLog = 1;
    }
}
