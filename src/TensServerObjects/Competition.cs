/*
 * Serializable competition record with start and end times, remaining milliseconds, a client ID
 * and a nested team array; each class registers key names such as ms_remaining against its fields.
 */
using Evrario;
using System;
using System.Linq.Expressions;

namespace TensServerObjects
{
    [Serializable]
    public class Competition : ServerObjectDocument
    {
        public long start;
        public long end;
        public Team[] teams;
        public long msRemaining;

        public string clientID;

        [Serializable]
        public class Team : ServerObjectBase
        {
            public string objectType;
            public string teamID;
            public string teamName;
            public int score;

            protected override void AddMappings()
            {
                AddMapping("object_type", () => objectType);
                AddMapping("team_id", () => teamID);
                AddMapping("team_name", () => teamName);
                AddMapping("score", () => score);
            }
        }

        protected override void AddMappings()
        {
			// The base call keeps the mappings ServerObjectDocument registers; Team's override
			// does not call its base.
			base.AddMappings();
			AddMapping("start", () => start);
			AddMapping("end", () => end);
			AddMapping("teams", () => teams);
			AddMapping("ms_remaining", () => msRemaining);
            AddMapping("client_id", () => clientID);
        }
    }
}
