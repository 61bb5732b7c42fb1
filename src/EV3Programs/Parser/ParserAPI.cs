/*
 * Entry point that makes a fresh Parser around the given builder and parses the JSON text; no
 * Parser is reused between calls. The type parameters only pass through, so the builder decides
 * every result type.
 */
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Parser
{
	public class ParserAPI
	{
		public	ParserAPI (){}

		public static TProgram Parse<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> (string json, ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder) where TSeq : class where TMotorDur : struct
		{
			Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> x = new Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>( builder);
			return x.ParseJson (json);
		}
	}
}
