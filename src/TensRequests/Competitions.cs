/*
 * Queues competition requests to the game server: a list fetch, a single fetch and a score
 * submission. The single fetch and the score submission put the competition id in the request's
 * uriObject rather than in the args. Both option classes expose that id through GetCompetitionID
 * for this purpose. Args come from each options' UpdateArgs, and every request goes through
 * TensServer's queue with the options' group id and cache timeout.
 */
using System;
using System.Collections;
using Evrario;

namespace TensRequests
{
	public static class Competitions
	{
		#region requests

		public static void GetCompetitions(EvrarioRequests.BaseOptions options, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request()
			{
				method = "GET",
				endpoint = "competitions"
			};

			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}

		public static void GetCompetition(GetCompetitionOptions options, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request()
			{
				method = "GET",
				endpoint = "competitions",
				uriObject = options.GetCompetitionID()
			};

			// Overrides any caller-set cache timeout with 10 before queuing, so every
			// single-competition fetch uses the same value.
			options.cacheTimeOut = 10;
			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}

		public static void SendCompetitonTensScore(SendCompetitonTensScoreOptions options, Action<Hashtable> errorCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<Evrario.ResponseObjectHandler> cacheCallback)
		{
			// A PUT to the same competition address as GetCompetition, with team and score carried
			// in the args.
			Evrario.Request request = new Evrario.Request()
			{
				method = "PUT",
				endpoint = "competitions",
				uriObject = options.GetCompetitionID()
			};

			options.UpdateArgs(request.requestData.args);

			TensServer.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
		}
		#endregion

		#region OPTIONS

		public class GetCompetitionOptions : EvrarioRequests.BaseOptions
		{
			private string m_competitionID;

			public GetCompetitionOptions(string competitionID)
			{
				m_competitionID = competitionID;
			}

			public string GetCompetitionID()
			{
				return m_competitionID;
			}

			/// <summary>
			/// Adds nothing beyond the base args; the id travels only in uriObject.
			/// </summary>
			public override void UpdateArgs(Hashtable args)
			{
				base.UpdateArgs(args);
			}
		}

		public class SendCompetitonTensScoreOptions : EvrarioRequests.BaseOptions
		{
			private string m_competitionID;
			private string m_teamID;
			private int m_score;

			public SendCompetitonTensScoreOptions(string competitionID, string teamID, int score)
			{
				m_competitionID = competitionID;
				m_teamID = teamID;
				m_score = score;
			}

			public string GetCompetitionID()
			{
				return m_competitionID;
			}

			public override void UpdateArgs(Hashtable args)
			{
				base.UpdateArgs(args);

				args.Add("team_id", this.m_teamID);
				args.Add("score", this.m_score);
			}
		}
		#endregion
	}
}
