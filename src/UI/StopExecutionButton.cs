/*
 * Broadcasts an execution-stopped notification, with empty event arguments, when its public
 * StopExecution handler is invoked.
 */
using System;
using Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class StopExecutionButton : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		
		}

		public void StopExecution()
		{
			NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);
		}
	}
}
