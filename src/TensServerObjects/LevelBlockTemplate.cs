/*
 * Holds one level block's effect, direction and integer value, and registers each field under a
 * key equal to its name after the base mappings.
 */
using System;
using System.Linq.Expressions;
using Evrario;

namespace TensServerObjects
{
	[Serializable]
	public class LevelBlockTemplate : ServerObjectDocument
	{
		public int value = 0;
		public string effect;
		public string direction;

		protected override void AddMappings()
		{
			base.AddMappings();
			
			AddMapping<string>("effect", () => effect);
			AddMapping<string>("direction", () => direction);
			AddMapping<int>("value", () => value);
		}
	}
}
