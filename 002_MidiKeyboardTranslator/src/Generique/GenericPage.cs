/*
 * Abstract page that owns a list of buttons of type ButtonType and keeps their lit state in step
 * with the parent Device. It asks the Device whether it is selected. UpdatePagePreview copies the
 * Device's selected page index into Numero and lights each navigation button from that index.
 * Refresh and RefreshPreview loop over the same list, and differ only in whether each button also
 * gets Refresh after UpdateButton.
 */
using System.Collections.Generic;

using Lantelix.DataManager.XML;

namespace MidiKeyboardTranslator.Generique
{
	public abstract class GenericPage<ButtonType> : Page where ButtonType : IOButton
	{
		#region "Attribut"
		private List<ButtonType> button_list = new List<ButtonType>();
		#endregion

		#region "Class"
		public List<ButtonType> ButtonList
		{
			get { return button_list; }
			set { button_list = value; }
		}

		public override bool IsSelected
		{
			get
			{
				return Parent.IsSelected(this);
			}
		}
		#endregion


		#region "Constructeur et Init"
		public GenericPage(Device parent) : base(parent)
		{
		}
		

		#endregion
		public override void LoadConfig(XmlLoader xml)
		{
			base.LoadConfig(xml);

			// Cleared after the base has parsed the attributes, so a reload starts from an empty
			// button list.
			button_list.Clear();
		}

		
		public override void UpdatePagePreview()
		{
			// Numero is overwritten here with the Device's index, replacing any value read from
			// the "num" attribute.
			Numero = Parent.SelectedPageIndex;
			foreach (ButtonType button in button_list)
			{
				switch(button.ButtonFunction)
				{
					case ESpecialFunction.PageUp:
						// Lit while a higher page exists. With PageCount 3 and Numero 2, 2 < 2 is
						// false, so PageUp goes dark while PageDown and Page2 light up.
						button.Pressed = Numero < Parent.PageCount - 1;
						break;
					case ESpecialFunction.PageDown:
						button.Pressed = Numero > 0;
						break;
					case ESpecialFunction.Page0:
						button.Pressed = Numero == 0;
						break;
					case ESpecialFunction.Page1:
						button.Pressed = Numero == 1;
						break;
					case ESpecialFunction.Page2:
						button.Pressed = Numero == 2;
						break;
					case ESpecialFunction.Page3:
						button.Pressed = Numero == 3;
						break;
					case ESpecialFunction.Page4:
						button.Pressed = Numero == 4;
						break;
					case ESpecialFunction.Page5:
						button.Pressed = Numero == 5;
						break;
					case ESpecialFunction.Page6:
						button.Pressed = Numero == 6;
						break;
					case ESpecialFunction.Page7:
						button.Pressed = Numero == 7;
						break;
					case ESpecialFunction.Page8:
						button.Pressed = Numero == 8;
						break;
					case ESpecialFunction.Page9:
						button.Pressed = Numero == 9;
						break;
				}
			}
		}

		public override void Refresh()
		{
			foreach (ButtonType button in button_list)
			{
				button.UpdateButton();
				button.Refresh();
			}
		}

		public override void RefreshPreview()
		{
			foreach (ButtonType button in button_list)
			{
				button.UpdateButton();
			}
		}

		/// <summary>
		/// Intentionally empty here, so a Reset special function on this page only re-runs
		/// RefreshPreview.
		/// </summary>
		public override void Reset()
		{
		}
		
	}
}
