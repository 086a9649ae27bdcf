/*
 * Two response shapes: GetSpaceFromUrl holds a return code and a used amount, and
 * QutoInfoDetailResponse holds a code, a description and an untyped body map.
 */
using System.Collections.Generic;

namespace SyreBex.Model.FamilyShare
{
    public class GetSpaceFromUrl
    {
        public int retCode { get; set; }

        public long used { get; set; }
    }

    public class QutoInfoDetailResponse
    {
        public int retCode { get; set; }

        public string retDesc { get; set; }

        public Dictionary<string, object> retBody
        {
            get;
            set;
        }
    }
}
