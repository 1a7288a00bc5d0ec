/*
 * Queues level data requests. RequestLevels sends caller options plus a cache search with
 * cacheToDisk set. RequestLevelTemplates takes no options and sets onlyUseCache, so it passes an
 * empty group id and a zero cache timeout itself.
 */
using System;
using System.Collections;
using Evrario;

namespace TensRequests
{
	public static class Levels
	{
		public static void RequestLevels(EvrarioRequests.BaseOptions options, Evrario.CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			// The cache search criteria go on the request object, not in the args.
			Evrario.Request request = new Evrario.Request()
			{
				method = "GET",
				endpoint = "/tens/levels-new",
				hitCacheSearch = cacheSearch,
				cacheToDisk = true
			};

			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}

		public static void RequestLevelTemplates(Evrario.CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request()
			{
				method = "GET",
				endpoint = "/tens/level-templates",
				hitCacheSearch = cacheSearch,
				cacheToDisk = true,
				onlyUseCache = true
			};

			TensServer.Instance.QueueRequest(request, string.Empty, errorCallback, successCallback, cacheCallback, 0, null);
		}
	}
}
