using EV3Programs.Compiler.LLConstants;
using EV3Programs.Common;
using UnityEngine;
using LEGO.WelraLor.Commands.AssignCommand;
using EV3Programs.Representation;
using EV3Programs.Managers;
using UnityEngine.UI;
using EV3Programs.UI.Utility;

namespace EV3Programs.Parser
{
	public class ParserAPI
	{
		public	ParserAPI (){}

		public static TProgram Parse<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> (string json, ProgramBuilder<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> builder) where TSeq : class where TMotorDur : struct
		{
			// A new parser is made on every call, bound to the given builder.
			Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram> x = new Parser<TConnectedScope, TScope, TSeq, TStep, TMotorDur, TCond, TMultiWayBranch, TAnalogSrc, TDiscreteSrc, TProgram>( builder);
			return x.ParseJson (json);
		}
	}
}
