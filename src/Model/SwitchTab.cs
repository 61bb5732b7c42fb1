/*
 * Pairs a scope with an integer case value. Changing the value refreshes the case view's icon when
 * a view is attached. In the constructor View is still null, so nothing is refreshed there.
 */
using UnityEngine;
using Views;

namespace Model
{
	public class SwitchTab
	{
		//--------------------------------------------------------------------------

		private int caseValue;

		//--------------------------------------------------------------------------

		public SwitchTab( Scope pScope, int pCaseValue )
		{
			Scope = pScope;
			CaseValue = pCaseValue;
		}

		//--------------------------------------------------------------------------

		public Scope Scope { get; private set; }

		public int CaseValue 
		{
			get
			{
				return caseValue;
			}
			set
			{
				caseValue = value;

				if( View != null )
					View.SetEnumIconImage();
			}
		}

		public SwitchCaseView View { get; set; }
	}

}
