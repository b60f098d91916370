/*
 * The main window edits the button mapping of the single LaunchPadDevice loaded through
 * DeviceManager. A 9x9 grid of toggle buttons stands for the pad. Each toggle is tagged with a
 * conversion element whose MIDI data identifies a LaunchPadButton on the chosen page. Checking
 * toggles loads that button's settings into combo boxes, and changing a combo writes the value
 * back to every selected button through SetProperty, while the loading flag keeps
 * Load_Button_Infos' own fills from being written back. Loading, saving and disposing run through
 * DeviceManager, after which UpdateInterface rebuilds the page list and Refresh_Activable_Button
 * enables only the cells the current page maps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MidiKeyboardTranslator.LaunchPad;
using MidiKeyboardTranslator.Midi;
using MidiKeyboardTranslator.Generique;
using System.Diagnostics;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator
{
    /// <summary>
    /// Logique d'interaction pour Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Setter applied to one LaunchPadButton with the value chosen in the editor; SetProperty
        /// runs it once for each selected button.
        /// </summary>
        private delegate void DelSetPropertyTraitment<T>(LaunchPadButton button, T new_value);
        
        /// <summary>
        /// Page whose buttons the grid edits: the one picked in cboPage, or the device's GlobalPage
        /// while chkGlobal is checked; null leaves every toggle disabled.
        /// </summary>
        LaunchPadPage SelectedPage;
        /// <summary>
        /// Set by UpdateInterface only when DeviceManager holds exactly one device and it is a
        /// LaunchPadDevice, null otherwise.
        /// </summary>
        LaunchPadDevice SelectedDevice;
        /// <summary>
        /// Toggles currently checked, in the order they were checked; SetProperty writes to each of
        /// them.
        /// </summary>
        List<ToggleButton> SelectedButtons = new List<ToggleButton>();
        /// <summary>
        /// Holds the 80 toggles in row-major order, skipping the "X" cell, so an index equals the
        /// LaunchPadConvertionTable id stored in that toggle's Tag.
        /// </summary>
        ToggleButton[] ButtonsList;

        public Window1()
        {
            InitializeComponent();
            InitializeInterface();
            InitializeComboBoxes();
            LoadMidiData();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
        }
        
        private void InitializeInterface()
        {
            // index_table advances only for toggles, so the cell at row 1, column 0 gets id 8: row
            // 0 holds ids 0 to 7, and its last cell is the "X" button.
            int index_table = 0;
            // 81 grid cells minus the one "X" cell leave 80 toggles.
            ButtonsList = new ToggleButton[9*9-1];
            for (int row = 0; row < 9; row++)
            {
                for (int col = 0; col < 9; col++)
                {
                    // The top-right cell gets a plain button that clears the selection instead of
                    // a pad toggle.
                    if (col == 8 && row == 0)
                    {
                        Button b = new Button();
                        b.Margin = new Thickness(15);
                        b.Content = "X";
                        b.Click += UnselectAllButton_Click;
                        Grid.SetRow(b, row);
                        Grid.SetColumn(b, col);
                        grdBouton.Children.Add(b);
                    }
                    else
                    {
                        ToggleButton b = new ToggleButton();
                        b.Margin = new Thickness(5);
                        // Checked and Unchecked share one handler, which reads IsChecked to tell
                        // them apart.
                        b.Checked += chklaunchpadbutton_Checked;
                        b.Unchecked += chklaunchpadbutton_Checked;
                        b.Tag = LaunchPadConvertionTable.get_element_by_id(index_table);
                        b.IsThreeState = false;
                        Grid.SetRow(b, row);
                        Grid.SetColumn(b, col);
                        grdBouton.Children.Add(b);
                        ButtonsList[index_table] = b;
                        index_table++;
                    }
                }
            }
            // Sets the grid's enabled state from whatever DeviceManager holds at this point.
            UpdateInterface();
        }

        /// <summary>
        /// Fills the editor's combo boxes with items tagged as Load_Button_Infos selects them and the
        /// SelectionChanged handlers parse them.
        /// </summary>
        private void InitializeComboBoxes()
        {
            // One name is added for each red/green pair, so n force levels give n*n colour
            // entries.
            List<string> colors = new List<string>();
            foreach (ELaunchPadColorForce red in Enum.GetValues(typeof(ELaunchPadColorForce)))
                foreach (ELaunchPadColorForce green in Enum.GetValues(typeof(ELaunchPadColorForce)))
                    colors.Add(new LaunchPadColor(red, green).getName());
            // Each list starts with "null", the tag Load_Button_Infos selects when a MIDI field
            // has no value.
            List<string> types = new List<string> { "null" }, channels = new List<string> { "null" }, keys = new List<string> { "null" };
            // Keys take all 128 values 0 to 127, while types and channels stop at 16; types are
            // the EMidiType values 0 to 15 as written by ToString.
            for (int i = 0; i < 128; i++)
            {
                if (i < 16)
                {
                    types.Add(((EMidiType)i).ToString());
                    channels.Add(i.ToString());
                }
                keys.Add(i.ToString());
            }
            AddComboBoxItems(this.cboFonction, Enum.GetNames(typeof(ESpecialFunction)));
            AddComboBoxItems(this.cboMode, Enum.GetNames(typeof(EButtonPressMode)));
            foreach (ComboBox cbo in new ComboBox[] { this.cboOnColor, this.cboOnColorFlash, this.cboOffColor, this.cboOffColorFlash })
                AddComboBoxItems(cbo, colors);
            AddComboBoxItems(this.cboSrcType, types);
            AddComboBoxItems(this.cboDestType, types);
            AddComboBoxItems(this.cboSrcChannel, channels);
            AddComboBoxItems(this.cboDestChan, channels);
            AddComboBoxItems(this.cboSrcKey, keys);
            AddComboBoxItems(this.cboDestKey, keys);
        }

        /// <summary>
        /// Tag is set equal to the shown text so SelectComboBoxTag and the SelectionChanged
        /// handlers can match and parse items by string.
        /// </summary>
        void AddComboBoxItems(ComboBox cbo, IEnumerable<string> tags)
        {
            foreach (string tag in tags)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = tag;
                item.Tag = tag;
                cbo.Items.Add(item);
            }
        }

        private void chklaunchpadbutton_Checked(object sender, RoutedEventArgs e)
        {
            // Without a device and a page the click neither selects nor loads anything.
            if (SelectedDevice == null || SelectedPage == null)
            {
                return;
            }
            ToggleButton b = (ToggleButton)sender;
            LaunchPadConvertionElement lpc;
            if (b.IsChecked.Value)
            {
                // The editor shows the last checked button; earlier selections stay in
                // SelectedButtons and are edited together with it.
                SelectedButtons.Add(b);
                lpc = (LaunchPadConvertionElement)b.Tag;
                Refresh_Button_Infos(lpc.data);
                return;
            }
            // Unchecking leaves the editor as it was unless this was the last selected toggle, in
            // which case the editor is cleared.
            SelectedButtons.Remove(b);
            if (SelectedButtons.Count == 0)
            {
                Load_Button_Infos(null);
            }
        }

        private void Refresh_Button_Infos(MidiData midiData)
        {
            if (SelectedDevice == null || SelectedPage == null)
            {
                return;
            }
            // Takes the first page button whose source matches the pad data; if none matches, the
            // editor keeps its previous values.
            foreach (LaunchPadButton button in SelectedPage.ButtonList)
            {
                if (button.Source.Match(midiData))
                {
                    Load_Button_Infos(button);
                    break;
                }
            }
        }
        
        private void Load_Button_Infos(LaunchPadButton button)
        {
            // Each assignment below raises the matching change handler; with loading set those
            // handlers return early instead of writing the values back into the selected buttons.
            loading = true;
            // Every field is reset first, so a null button, or a value with no matching item,
            // leaves that field empty.
            this.cboFonction.SelectedValue = null;
            this.cboMode.SelectedValue = null;
            this.cboOnColor.SelectedValue = null;
            this.chkOnFlash.IsChecked = false;
            this.cboOnColorFlash.SelectedValue = null;
            this.cboOffColor.SelectedValue = null;
            this.chkOffFlash.IsChecked = false;
            this.cboOffColorFlash.SelectedValue = null;

            this.cboSrcChannel.SelectedValue = null;
            this.cboSrcType.SelectedValue = null;
            this.cboSrcKey.SelectedValue = null;

            this.cboDestChan.SelectedValue = null;
            this.cboDestType.SelectedValue = null;
            this.cboDestKey.SelectedValue = null;
            
            if (button != null)
            {
                SelectComboBoxTag(this.cboFonction, button.ButtonFunction.ToString());
                SelectComboBoxTag(this.cboMode, button.Mode.ToString());
                SelectComboBoxTag(this.cboOnColor, button.ColorOn.Color.getName());
                this.chkOnFlash.IsChecked = button.ColorOn.Flash;
                SelectComboBoxTag(this.cboOnColorFlash, button.ColorOn.FlashColor.getName());
                SelectComboBoxTag(this.cboOffColor, button.ColorOff.Color.getName());
                this.chkOffFlash.IsChecked = button.ColorOff.Flash;
                SelectComboBoxTag(this.cboOffColorFlash, button.ColorOff.FlashColor.getName());

                // Source and destination fields are filled only when exactly one IO entry exists,
                // and that entry is read as MidiButtonData; a field with no value shows as the
                // "null" item.
                if (button.Source.IoList.Count == 1)
                {
                    MidiData source = ((MidiButtonData)button.Source.IoList[0]).ButtonPattern;
                    SelectComboBoxTag(this.cboSrcChannel, source.Channel.HasValue ? source.Channel.Value.ToString() : "null");
                    SelectComboBoxTag(this.cboSrcType, source.Type.HasValue ? source.Type.Value.ToString() : "null");
                    SelectComboBoxTag(this.cboSrcKey, source.Key.HasValue ? source.Key.Value.ToString() : "null");
                }

                if (button.Destination.IoList.Count == 1)
                {
                    MidiData destination = ((MidiButtonData)button.Destination.IoList[0]).ButtonPattern;
                    SelectComboBoxTag(this.cboDestChan, destination.Channel.HasValue ? destination.Channel.Value.ToString() : "null");
                    SelectComboBoxTag(this.cboDestType, destination.Type.HasValue ? destination.Type.Value.ToString() : "null");
                    SelectComboBoxTag(this.cboDestKey, destination.Key.HasValue ? destination.Key.Value.ToString() : "null");
                }
        
            }
            loading = false;
        }

        void SelectComboBoxTag(ComboBox cbo, string button_tag)
        {
            // Selects the first item whose Tag equals the text; with no match the current
            // selection is kept.
            foreach (ComboBoxItem item in cbo.Items)
            {
                if ((string)item.Tag == button_tag)
                {
                    cbo.SelectedItem = item;
                    break;
                }
            }
        }

        private void UnselectAllButton_Click(object sender, RoutedEventArgs e)
        {
            UnselectAllButton();
        }
        private void UnselectAllButton()
        {
            // Unchecking fires chklaunchpadbutton_Checked, which removes each toggle from
            // SelectedButtons and clears the editor once the list is empty.
            foreach (ToggleButton b in ButtonsList)
            {
                if (b.IsChecked.Value)
                {
                    b.IsChecked = false;
                    b.Focus();
                }
            }
            // Still needed because that handler returns early when no device or page is selected,
            // which would leave entries behind.
            SelectedButtons.Clear();
        }

        /// <summary>
        /// True while Load_Button_Infos fills the editor, so the change handlers and SetProperty
        /// ignore those programmatic changes.
        /// </summary>
        bool loading;
        
        /// <summary>
        /// Ticks every 500 ms between a successful config load and disposal.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
                
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Reads DeviceList[0] directly, so it relies on the timer running only while a device
            // is loaded.
            this.lblNumPage.Content = "Page " + DeviceManager.DeviceList[0].SelectedPageIndex;
        }
        void LoadMidiData()
        {
            IList<MidiInterface> input = MidiManager.InputDevices;
            IList<MidiInterface> output = MidiManager.OutputDevices;
            // Inputs go to both input combos and outputs to both output combos, in the order
            // MidiManager returns them; UpdateInterface later selects them with SelectedIndex =
            // Id, which hits the right entry only if each interface's position equals its Id.
            foreach (MidiInterface mi in input)
            {
                this.cboSrcInput.Items.Add(String.Format("{0} : {1}", mi.Id, mi.Name));
                this.cboDestInput.Items.Add(String.Format("{0} : {1}", mi.Id, mi.Name));
            }
            foreach (MidiInterface mi in output)
            {
                this.cboDestOutput.Items.Add(String.Format("{0} : {1}", mi.Id, mi.Name));
                this.cboSrcOutput.Items.Add(String.Format("{0} : {1}", mi.Id, mi.Name));
            }

        }

        private void butLoadConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If ReloadConfig throws, the buttons and the timer keep their previous state and
                // the catch block shows the error.
                DeviceManager.ReloadConfig(this.txtConfigFileName.Text);
                this.butLoadConfig.IsEnabled = false;
                this.butDispose.IsEnabled = true;
                dispatcherTimer.Start();
                UpdateInterface();
            }
            catch (Exception ex)
            {
                StringBuilder m = new StringBuilder();
                // Walks the InnerException chain, writing the message, source and stack trace of
                // each level followed by a dashed separator.
                while (ex != null)
                {
                    m.AppendLine(ex.Message);
                    m.AppendLine(ex.Source);
                    m.AppendLine(ex.StackTrace);
                    m.AppendLine();
                    m.AppendLine("-----------------------------------------");
                    m.AppendLine();
                    ex = ex.InnerException;
                }
                MessageBox.Show(m.ToString(), "Une erreur s'est produite lors du chargement de la configuration");
            }
        }

        private void butSave_Click(object sender, RoutedEventArgs e)
        {
            // Writes back to the path in the text box, including edits made through SetProperty.
            DeviceManager.SaveConfig(this.txtConfigFileName.Text);
        }

        private void UpdateInterface()
        {
            // Editing requires exactly one device, and it must be a LaunchPadDevice; anything else
            // resets the window to its empty state.
            if (DeviceManager.DeviceList.Count == 1 && DeviceManager.DeviceList[0] is LaunchPadDevice)
            {
                this.SelectedDevice = DeviceManager.DeviceList[0] as LaunchPadDevice;
                // Selects interface entries by position, relying on the order in which
                // LoadMidiData added them.
                this.cboSrcInput.SelectedIndex = SelectedDevice.MidiSourceIn.Id;
                this.cboSrcOutput.SelectedIndex = SelectedDevice.MidiSourceOut.Id;
                this.cboDestInput.SelectedIndex = SelectedDevice.MidiTranslatedIn.Id;
                this.cboDestOutput.SelectedIndex = SelectedDevice.MidiTranslatedOut.Id;
                // The page list is rebuilt on each call, and each item is tagged with its
                // LaunchPadPage for cboPage_SelectionChanged.
                this.cboPage.Items.Clear();
                ComboBoxItem item;
                
                foreach (LaunchPadPage page in SelectedDevice.PageList)
                {
                    item = new ComboBoxItem();
                    item.Content = "Page " + page.Numero;
                    item.Tag = page;
                    this.cboPage.Items.Add(item);
                }
                // Global mode stays on across a reload, so it edits the new global page.
                if (this.chkGlobal.IsChecked.Value)
                    this.SelectedPage = SelectedDevice.GlobalPage;
            }
            else
            {
                this.SelectedDevice = null;
                this.SelectedPage = null;
                UnselectAllButton();
                this.cboSrcInput.SelectedItem = null;
                this.cboSrcOutput.SelectedItem = null;
                this.cboDestInput.SelectedItem = null;
                this.cboDestOutput.SelectedItem = null;
                this.cboPage.Items.Clear();
            }
            // Runs in both branches so the grid always reflects the page now selected, or is fully
            // disabled.
            Refresh_Activable_Button();
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DeviceManager.Dispose();
        }

        private void butDispose_Click(object sender, RoutedEventArgs e)
        {
            DeviceManager.Dispose();
            this.butLoadConfig.IsEnabled = true;
            this.butDispose.IsEnabled = false;
            this.butSave.IsEnabled = false;
            // The timer stops here because its tick reads DeviceList[0]; UpdateInterface then
            // reflects whatever DeviceList holds after disposal.
            dispatcherTimer.Stop();
            UpdateInterface();
        }

        private void butEdit_Click(object sender, RoutedEventArgs e)
        {
            // Hands the resolved local path of the config file to Process.Start.
            Process.Start(Config.getLocalPath(this.txtConfigFileName.Text));
        }

        private void chkGlobal_Checked(object sender, RoutedEventArgs e)
        {
            // Global mode and the page combo exclude each other: the combo is disabled while the
            // check box is on.
            this.cboPage.IsEnabled = !chkGlobal.IsChecked.Value;
            if (this.SelectedDevice != null)
            {
                if (this.chkGlobal.IsChecked.Value)
                {
                    this.SelectedPage = this.SelectedDevice.GlobalPage;
                }
                else if (this.cboPage.SelectedItem == null)
                {
                    this.SelectedPage = null;
                }
                else
                {
                    this.SelectedPage = ((ComboBoxItem)this.cboPage.SelectedItem).Tag as LaunchPadPage;
                }
            }
            // This also clears the selection, since the selected toggles refer to the previous
            // page.
            Refresh_Activable_Button();
        }
        private void Refresh_Activable_Button()
        {
            // The selection is dropped first so SetProperty never writes through toggles chosen
            // for a page that is no longer shown.
            UnselectAllButton();
            foreach (ToggleButton tb in ButtonsList)
            {
                tb.IsEnabled = false;
            }
            LaunchPadConvertionElement lpce;
            if (this.SelectedPage != null)
            {
                foreach (LaunchPadButton lpb in SelectedPage.ButtonList)
                {
                    // Each page button's first source entry is mapped back to a grid element,
                    // whose id must fall within 0 to 79 to index ButtonsList.
                    lpce = LaunchPadConvertionTable.get_element_by_data(((MidiButtonData)lpb.Source.IoList[0]).ButtonPattern);
                    ButtonsList[lpce.id].IsEnabled = true;
                }
            }
        }

        private void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item Tags hold the LaunchPadPage set by UpdateInterface.
            if (this.cboPage.SelectedItem != null)
            {
                this.SelectedPage = ((ComboBoxItem)this.cboPage.SelectedItem).Tag as LaunchPadPage;
            }
            else
            {
                this.SelectedPage = null;
            }
            Refresh_Activable_Button();
        }

        private void cboFonction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            // The tag came from Enum.GetNames, so it parses back to the same member; the final
            // true makes the parse ignore case.
            ESpecialFunction function = (ESpecialFunction)Enum.Parse(typeof(ESpecialFunction), (string)((ComboBoxItem)this.cboFonction.SelectedItem).Tag, true);
            SetProperty(function, delegate(LaunchPadButton button, ESpecialFunction new_value) { button.ButtonFunction = new_value; });
        }
        private void cboMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            EButtonPressMode mode = (EButtonPressMode)Enum.Parse(typeof(EButtonPressMode), (string)((ComboBoxItem)this.cboMode.SelectedItem).Tag, true);
            SetProperty(mode, delegate(LaunchPadButton button, EButtonPressMode new_value) { button.Mode = new_value; });
        }

        private void cboOnColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            string color_name = (string)((ComboBoxItem)this.cboOnColor.SelectedItem).Tag;
            // Colour names come from LaunchPadColor.getName and are passed to LoadConfig on the
            // button's existing colour object.
            SetProperty(color_name, delegate(LaunchPadButton button, string new_value) { button.ColorOn.Color.LoadConfig(new_value); });
        }
        private void cboOnColorFlash_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            string color_name = (string)((ComboBoxItem)this.cboOnColorFlash.SelectedItem).Tag;
            SetProperty(color_name, delegate(LaunchPadButton button, string new_value) { button.ColorOn.FlashColor.LoadConfig(new_value); });
        }
        private void cboOffColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            string color_name = (string)((ComboBoxItem)this.cboOffColor.SelectedItem).Tag;
            SetProperty(color_name, delegate(LaunchPadButton button, string new_value) { button.ColorOff.Color.LoadConfig(new_value); });
        }
        private void cboOffColorFlash_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            string color_name = (string)((ComboBoxItem)this.cboOffColorFlash.SelectedItem).Tag;
            SetProperty(color_name, delegate(LaunchPadButton button, string new_value) { button.ColorOff.FlashColor.LoadConfig(new_value); });
        }

        private void chkOnFlash_Checked(object sender, RoutedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            // The new value is read from IsChecked rather than from the event arguments.
            bool flash = this.chkOnFlash.IsChecked.Value;
            SetProperty(flash, delegate(LaunchPadButton button, bool new_value) { button.ColorOn.Flash = new_value; });
        }

        private void chkOffFlash_Checked(object sender, RoutedEventArgs e)
        {
            if (this.loading)
            {
                return;
            }
            bool flash = this.chkOffFlash.IsChecked.Value;
            SetProperty(flash, delegate(LaunchPadButton button, bool new_value) { button.ColorOff.Flash = new_value; });
        }

        void SetProperty<T>(T new_value, DelSetPropertyTraitment<T> method)
        {
            // Repeats the loading guard so every caller is covered, not only the handlers that
            // check it themselves.
            if (this.loading)
            {
                return;
            }
            // SelectedPage is non-null here whenever SelectedButtons has entries, because toggles
            // are added only while a page is set and every page change clears the selection.
            foreach (ToggleButton tb in SelectedButtons)
            {
                foreach (LaunchPadButton lpb in SelectedPage.ButtonList)
                {
                    // A selected toggle whose data matches no page button is skipped; only the
                    // first matching button is changed.
                    if (lpb.Source.Match(((LaunchPadConvertionElement)tb.Tag).data))
                    {
                        method(lpb, new_value);
                        break;
                    }
                }
            }
            // Save becomes available after any edit, even one that matched no button.
            this.butSave.IsEnabled = true;
        }

        private void butRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the preview of the shown page and then of the device's global page.
            if (this.SelectedPage != null)
            {
                this.SelectedPage.RefreshPreview();
            }
            if (this.SelectedDevice != null)
            {
                this.SelectedDevice.GlobalPage.RefreshPreview();
            }
        }

    }
}
