using System.Collections;

namespace Evrario
{
    /// <summary>
    /// One call to the server: method, endpoint (with uriObject appended as the last path
    /// segment), arguments, and how the response cache takes part.
    /// </summary>
    public class Request
    {
        public string method = "GET";
        public string endpoint;
        public string uriObject;
        /// <summary>
        /// When set, cached answers are built from every object kept on disk that matches, not
        /// only from an earlier answer to this same request.
        /// </summary>
        public CacheSearchCriteria hitCacheSearch;
        public bool cacheToDisk;
        public bool onlyUseCache;
        public RequestData requestData = new RequestData();

        public class RequestData
        {
            public Hashtable args = new Hashtable();
        }

        /// <summary>
        /// The endpoint and uriObject joined without leading or doubled slashes, e.g.
        /// "competitions/abc" or "tens/levels-new".
        /// </summary>
        public string GetPath()
        {
            string path = endpoint.Trim('/');
            return string.IsNullOrEmpty(uriObject) ? path : path + "/" + uriObject;
        }
    }

    /// <summary>
    /// Selects cached objects by their server type name; without one, every object.
    /// </summary>
    public class CacheSearchCriteria
    {
        public string objectType;

        public CacheSearchCriteria(string objectType)
        {
            this.objectType = objectType;
        }

        public bool Matches(Hashtable obj)
        {
            return objectType == null || (obj["object_type"] as string) == objectType;
        }
    }
}
