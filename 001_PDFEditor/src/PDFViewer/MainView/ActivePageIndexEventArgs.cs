/*
 * Carries the page index for an ActivePageIndexChanged event, fixed at construction.
 */
using System;

namespace PDFEditor.PDFViewer.MainView 
{
	/// <summary>Defines a event args for ActivePageIndexChanged event</summary>
	public class ActivePageIndexEventArgs : EventArgs
	{
		/// <summary>
		/// Only the constructor assigns this field, so the property is read-only.
		/// </summary>
		private int _pageIndex;

		/// <summary>Initialize an instance of ActivePageIndexEventArgs.</summary>
		/// <param name="pageIndex">The current page index property.</param>
		public ActivePageIndexEventArgs(int pageIndex)
		{
			_pageIndex = pageIndex;
		}

		/// <summary>
		/// Gets the index of the current page
		/// </summary>
		public int ActivePageIndex
		{
			get { return _pageIndex; }
		}
	}
}
