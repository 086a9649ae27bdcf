/*
 * Base for request types that hold a method, a header dictionary, an optional body and a base URI,
 * and leave building the response string to GetResponse in subclasses.
 */
using System.Collections.Generic;

namespace SyreBex.Interface
{
    public abstract class AHttpRequest : IHttpRequest
    {
        /// <summary>
        /// Starts as GET; only the two-argument constructor changes it to POST.
        /// </summary>
        protected string _method = "GET";
        protected Dictionary<string, string> headerList;
        protected string _postData;
        protected string _baseUri;

        public AHttpRequest(string baseUri)
        {
            headerList = new Dictionary<string, string>();
            _baseUri = baseUri;
        }

        /// <summary>
        /// Chains to the single-argument constructor first so the header dictionary exists, then
        /// swaps GET for POST and stores the body.
        /// </summary>
        public AHttpRequest(string baseUri, string postData) : this(baseUri)
        {
            _method = "POST";
            _postData = postData;
        }

        public abstract string GetResponse();
    }
}
