/*
 * Keeps registered RadioPanels mutually exclusive: Select adds a new panel, checks it and unchecks
 * the rest.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace MyOE.Controls
{
	public class CheckManager
	{
		private bool _isSelecting ;

		public  CheckManager()
		{

		}
		private ArrayList _radios = new ArrayList();

		internal void Select(RadioPanel panel)
		{
            // Nested calls during the Checked loop return at once instead of re-entering it.
            if (_isSelecting)
            {
            	return ;
            }

            _isSelecting = true;
			if (_radios.IndexOf(panel) == -1)
				_radios.Add(panel);

			foreach (RadioPanel radio in _radios)
			{
				if (radio != panel)
					radio.Checked = false;
				else
					radio.Checked  = true;
			}
			_isSelecting = false;
		}
	}
}
