/*
 * Queues the game server's adventure-progress requests: a GET that reads progress and a PUT that
 * writes one level's result to the same endpoint. Each request gets its args from the options'
 * UpdateArgs and goes to TensServer's queue with the options' group id and cache timeout.
 */
using System;
using System.Collections;
using Evrario;

namespace TensRequests
{
	public static class AdventureProgress
	{
		#region requests

		/// <summary>
		/// Uses plain BaseOptions, so only the base args are sent.
		/// </summary>
		public static void RequestAdventureProgress(EvrarioRequests.BaseOptions options, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request()
			{
				method = "GET",
				endpoint = "/tens/adventure-progress"
			};

			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}

		public static void UpdateAdventureProgress(UpdateAdventureProgressOptions options, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request()
			{
				method = "PUT",
				endpoint = "/tens/adventure-progress"
			};

			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}
		#endregion

		#region OPTIONS

		/// <summary>
		/// Carries one level's result; the values are fixed at construction.
		/// </summary>
		public class UpdateAdventureProgressOptions : EvrarioRequests.BaseOptions
		{
			private int m_levelId;
			private int m_maxStars;
            private int m_highScore;

            public UpdateAdventureProgressOptions(int level, int stars, int highScore)
			{
				m_levelId = level;
				m_maxStars = stars;
                m_highScore = highScore;
			}

			/// <summary>
			/// Base args are added first. Hashtable.Add throws ArgumentException if a key such as
			/// level_id is already present.
			/// </summary>
			public override void UpdateArgs(Hashtable args)
			{
				base.UpdateArgs(args);

				args.Add("level_id", this.m_levelId);
				args.Add("max_stars", this.m_maxStars);
                args.Add("high_score", this.m_highScore);
            }
		}
		#endregion
	}
}
