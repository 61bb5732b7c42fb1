/*
 * Holds a program's JSON text and parses it on demand: each RunThroughBuilder call passes the same
 * text to ParserAPI.Parse with the given builder, so one source can feed several builders.
 */
using System;
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Parser
{
	public class EV3JProgramSource : ProgramSource
	{
		private String json;

		public EV3JProgramSource (String json)
		{
			this.json = json;
		}

		public TProgram RunThroughBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> (ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder) where TSeq : class where TMotorDur : struct
		{
			return ParserAPI.Parse (json, builder);
		}
	}
}
