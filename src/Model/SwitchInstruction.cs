/*
 * Switch instruction whose tabs each carry a scope; the visible scope is the active tab's. Tab
 * changes go straight to the view, so a SwitchView must exist when tabs are added or removed.
 * Scopes is a lazy projection, so each enumeration reflects the tabs present at that time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Managers;
using Views;

namespace Model
{
	public class SwitchInstruction : ScopeOwningInstruction
	{
		//--------------------------------------------------------------------------

		private readonly List<SwitchTab> tabs = new List<SwitchTab>();
		private SwitchTab activeTab;
		private SwitchTab defaultTab;

		//--------------------------------------------------------------------------

		public SwitchInstruction(BlockDefs.IBlockDefinition blockDefinition, string id)
			: base(blockDefinition,id)
		{
		}


		//--------------------------------------------------------------------------

		public ReadOnlyCollection<SwitchTab> Tabs
		{
			get
			{
				return tabs.AsReadOnly();
			}
		}

		//--------------------------------------------------------------------------

		public void AddTab( SwitchTab tab, int pos = -1 )
		{
			if( pos == -1 )
				tabs.Add( tab );
			else
				tabs.Insert( pos, tab );

			// Passes true when the new tab is the only one or was inserted at the front.
			AppManager.Instance.InstructionBlockViewFactory.InstantiateSwitchCaseView( SwitchView, tab, ActiveMode.Definition.UniqueID(), SwitchView.TabContainer, Tabs.Count == 1 || pos == 0);
			
			SwitchView.OnPostTabAdded( tab );
		}

		public void RemoveTab( SwitchCaseView view )
		{
			var tab = view.SwitchTab;
			var index = tabs.IndexOf( tab );

			// An unknown tab is ignored.
			if( index == -1 )
				return;

			tabs.RemoveAt( tabs.IndexOf( tab ) );

			// Removed active or default tabs fall back to the first remaining tab, so at least one
			// tab must remain.
			if( tab == ActiveTab )
				ActiveTab = tabs[0];

			if( tab == DefaultTab )
				DefaultTab = tabs[0];

			SwitchView.OnPostTabRemoved( tab );
		}

		public void RemoveTab(int pos)
		{
			var tab = tabs[pos];

			tabs.RemoveAt( pos );

			if (tab == ActiveTab)
				ActiveTab = tabs[0];

			if (tab == DefaultTab)
				DefaultTab = tabs[0];

			SwitchView.OnPostTabRemoved( tab );
		}


		public void ClearTabs()
		{
			tabs.Clear();

			DefaultTab = null;
			// The active tab is cleared through the field, so unlike the default tab no view
			// notification is sent.
			activeTab = null;
		}


		//--------------------------------------------------------------------------
		

		public SwitchTab ActiveTab 
		{
			get
			{
				return activeTab;
			}

			set
			{
				activeTab = value;
				// The view is told only when both it and the new tab's view exist.
				if( SwitchView != null && activeTab.View != null )
					SwitchView.OnPostActiveTabChanged();
			}
		}

		public SwitchTab DefaultTab
		{ 
			get
			{
				return defaultTab;
			}

			set
			{
				var oldTab = defaultTab;
				defaultTab = value;
				// The view receives the previous default so it can update both tabs.
				if( SwitchView != null )
					SwitchView.OnPostDefaultTabChanged( oldTab );
			}
		}


		//--------------------------------------------------------------------------

		public SwitchInstructionBlockView SwitchView
		{
			get
			{
				return View as SwitchInstructionBlockView;
			}
		}

		
		

		//--------------------------------------------------------------------------

		public override Scope VisibleScope
		{
			get 
			{
				return ActiveTab.Scope;
			}
		}

		public override IEnumerable<Scope> Scopes
		{
			get 
			{
				return tabs.Select( t => t.Scope );
			}
		}

	}
}
