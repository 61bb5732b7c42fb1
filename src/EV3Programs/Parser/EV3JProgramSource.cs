using System;
using EV3Programs.Rep;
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
	/// <summary>
	/// Keeps the raw program JSON and parses it each time RunThroughBuilder is called.
	/// </summary>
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
