/*
 * Request body holding a list of attribute names, and the list is null until a caller assigns it.
 */
using System.Collections.Generic;

namespace SyreBex.Model.FamilyShare
{
    public class GetQuotaInfoRequest
    {
        public List<string> attrs;
    }
}
