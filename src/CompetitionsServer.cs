/*
 * Forwards competition requests to a delegate and reports each result through a success or fail
 * method for that request. The failure callbacks drop the error table. The single-competition and
 * score-sending successes hand over only the first hit, while the list request passes the raw
 * response handler for the delegate to read.
 */
using Core.Utils;
using System.Collections;
using Evrario;
using EvrarioRequests;
using TensRequests;
using TensServerObjects;

public class CompetitionsServer : BaseServer
{
	public interface IDelegate {
		void GetCompetitionSuccess(Competition competition);
		void GetCompetitionFail();
		void GetCompetitionsSuccess(ResponseObjectHandler objHandler);
		void GetCompetitionsFail();
		void SendCompetitionScoreSuccess(Competition competition);
		void SendCompetitionScoreFail();
	}

	private IDelegate m_delegate;

    /// <summary>
    /// Because of "as", the base receives null when the delegate is not a RequestBaseBehaviour.
    /// </summary>
    public CompetitionsServer(IDelegate myDelegate) : base(myDelegate as RequestBaseBehaviour)
	{
		m_delegate = myDelegate;
	}

	public void GetCompetitions()
	{
		// This request uses default options, while the other two requests take options from the
		// caller.
		BaseOptions options = new BaseOptions();
		Competitions.GetCompetitions(options, GetCompetitionsFailCallback, GetCompetitionsSuccessCallback, null);
	}
	
	void GetCompetitionsSuccessCallback(ResponseObjectHandler objHandler)
	{
		m_delegate.GetCompetitionsSuccess(objHandler);
	}
	void GetCompetitionsFailCallback(Hashtable errorTable)
	{
		m_delegate.GetCompetitionsFail();
	}

	public void GetCompetition(Competitions.GetCompetitionOptions options)
	{
		Competitions.GetCompetition(options, GetCompetitionFailCallback, GetCompetitionSuccessCallback, null);
	}
	
	void GetCompetitionSuccessCallback(ResponseObjectHandler objHandler)
	{
		// Only index 0 is read, so any further hits in the response are ignored.
		Competition competition = objHandler.GetHitFromIndex<Competition>(0);
		m_delegate.GetCompetitionSuccess(competition);
	}
	void GetCompetitionFailCallback(Hashtable errorTable)
	{
		m_delegate.GetCompetitionFail();
	}

	public void SendCompetitionTensScore(Competitions.SendCompetitonTensScoreOptions options)
	{
		Competitions.SendCompetitonTensScore(options, SendCompetitionTensScoreFailCallback, SendCompetitionTensScoreSuccessCallback, null);
	}

	void SendCompetitionTensScoreSuccessCallback(ResponseObjectHandler objHandler)
	{
		Competition competition = objHandler.GetHitFromIndex<Competition>(0);
		m_delegate.SendCompetitionScoreSuccess(competition);
	}
	void SendCompetitionTensScoreFailCallback(Hashtable errorTable)
	{
		m_delegate.SendCompetitionScoreFail();
	}
}
