/*
 * A FLAC player window that drives one code-created MediaElement from toggle buttons, sliders and
 * a ListBox playlist whose items are file path strings. StartOperations loads the selected path,
 * starts playback and the one-second dispatcherTimer, and StopOperations resets the clock digits
 * and slider. Media_Ended chooses the next track from the shuffle state and the selection. Open,
 * add, drag-drop and .m3u load/save paths fill or write the list. Numbers are shown as separate
 * tens and ones digit labels (value / 10 and value % 10).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace Free_Media_Player
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True while the user drags the progress thumb, so the tick handler does not overwrite the
        /// slider under the mouse.
        /// </summary>
        bool isDragging = false;
		

        /// <summary>
        /// One-second tick that refreshes the time digits, and also the progress slider, because
        /// seekTimer_Tick is attached to it in the constructor.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        DispatcherTimer seekTimer = new DispatcherTimer();
        /// <summary>
        /// Not placed in the visual tree; it is only driven through Play, Pause, Stop, Position,
        /// Volume and SpeedRatio.
        /// </summary>
        MediaElement mp;
        /// <summary>
        /// Set when the last track ends with shuffle off. StartOperations() clears it, and
        /// Media_Ended also clears it when a track ends while it is set.
        /// </summary>
        bool Is_Reached_To_End = false;
        bool Stop_Was_Pressed = false;
        /// <summary>
        /// Raised by the open, add and drop paths and shown in the total digit labels.
        /// </summary>
        int Total_Tracks;
        int Current_Track;

        public MainWindow()
        {
            InitializeComponent();
            
            string[] mParams = App.mArgs;

            // The clock handler and seekTimer_Tick are both hooked to dispatcherTimer, so they run
            // together on each tick.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);

            dispatcherTimer.Tick += new EventHandler(seekTimer_Tick);
            seekTimer.Interval = TimeSpan.FromSeconds(1);

            mp = new MediaElement();
            mp.MediaEnded += new RoutedEventHandler(Media_Ended);
            mp.MediaOpened += new RoutedEventHandler(Element_MediaOpened);
            // Manual behaviors let the explicit Play/Pause/Stop calls control playback instead of
            // load and unload events.
            mp.LoadedBehavior = MediaState.Manual;
            mp.UnloadedBehavior= MediaState.Manual;

            try
            {
                // With no arguments, mParams[0] throws and the empty catch leaves the window idle
                // with an empty playlist.
                if (mParams[0] != "Stopped")
                {
                    lbPlaylist.Items.Add(mParams[0]);
                    Total_Tracks++;
                    // The single argument becomes entry 0 and is played through the string
                    // overload, which sets both counters to 1.
                    lbPlaylist.SelectedIndex = 0;
                    StartOperations(mParams[0]);
                }
            }
            catch (Exception) 
            {

            }

        }
        private void seekTimer_Tick(object sender, EventArgs e)
        {
            if (!isDragging)
            {
                // Position and slider both use seconds, because Element_MediaOpened sets Maximum
                // from the duration in seconds.
                sldProgress.Value = mp.Position.TotalSeconds;
            }
        }

        private void Element_MediaOpened(object sender, EventArgs e)
        {
            // The maximum is only known once media has opened, so it is set here rather than when
            // Source is assigned.
            sldProgress.Maximum = mp.NaturalDuration.TimeSpan.TotalSeconds;
            seekTimer.Start();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Minutes is the 0–59 component, so hours are not shown: at 1:07:23 this gives Min 7,
            // Sec 23 and shows 07:23.
            int Sec = 0, Min = 0;

            Min = mp.Position.Minutes;
            Sec = mp.Position.Seconds;

            lblTimeSecOne.Text = (Sec % 10).ToString();
            lblTimeSecTen.Text = (Sec / 10).ToString();
            lblTimeMinOne.Text = (Min % 10).ToString();
            lblTimeMinTen.Text = (Min / 10).ToString();

            
        }

        void Media_Ended(Object sender, EventArgs e)
        {
            // StopOperations unchecks the play toggle and resets the display before any following
            // track is started.
            StopOperations();


            // With shuffle off, the last track's end only sets the flag. If that track is played
            // again and ends, the flag is cleared, so playback does not wrap to the first track.
            if (Is_Reached_To_End)
            {
                Is_Reached_To_End = false;
            }
            else if (btnShuffle.IsChecked == false && lbPlaylist.SelectedIndex < lbPlaylist.Items.Count - 1)
            {
                lbPlaylist.SelectedIndex += 1;
                StartOperations();
            }
            else if (btnShuffle.IsChecked == false && lbPlaylist.SelectedIndex == (lbPlaylist.Items.Count - 1))
            {
                Is_Reached_To_End = true;
            }
            else if (btnShuffle.IsChecked == true)
            {
                Random random = new Random();
                // The upper bound is exclusive, so any index in the list can be picked, including
                // the track that just ended.
                int RandomIndex = random.Next(0, lbPlaylist.Items.Count);
                lbPlaylist.SelectedIndex = RandomIndex;
                StartOperations();
            }

        }
        //Allow window draging
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnPlayPause_Checked(object sender, RoutedEventArgs e)
        {
            // An empty list reverts the toggle, which raises Unchecked and calls Pause on the idle
            // element.
            if (lbPlaylist.Items.IsEmpty)
            {
                MessageBox.Show("Nothing to play!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                btnPlayPause.IsChecked = false;
            }
            else 
            {
                dispatcherTimer.Start();
                // StartOperations sets IsChecked to true, so this handler also runs right after it
                // and calls Play a second time.
                mp.Play();

                lblCurrentlyPlaying.Visibility = Visibility.Visible;
                lblFilename.Visibility = Visibility.Visible;
            }
        }

        private void btnPlayPause_Unchecked(object sender, RoutedEventArgs e)
        {
            // Pause keeps Position, so checking the toggle again resumes where it stopped.
            // StopOperations, by contrast, stops and rewinds.
            dispatcherTimer.Stop();
            mp.Pause();
        }

        private void btnPlaylist_Click(object sender, RoutedEventArgs e)
        {
            // Only the Visible and Hidden states are handled, so a Collapsed button changes
            // nothing.
            if (btnClosePlaylist.Visibility == Visibility.Visible)
            {
                btnClosePlaylist.Visibility = Visibility.Hidden;
                lbPlaylist.Visibility = Visibility.Hidden;
                PlaylistScreen.Visibility = Visibility.Hidden;
            }
            else if (btnClosePlaylist.Visibility == Visibility.Hidden)
            {
                btnClosePlaylist.Visibility = Visibility.Visible;
                lbPlaylist.Visibility = Visibility.Visible;
                PlaylistScreen.Visibility = Visibility.Visible;
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Filter = "FLAC Files|*.flac";
            op.Multiselect = true;


            if (op.ShowDialog() == true)
            {
                // Opening files replaces the whole list and count, while btnAddFileToList_Click
                // appends to them.
                lbPlaylist.Items.Clear();
                Total_Tracks = 0;
                foreach (String filename in op.FileNames)
                {
                    // Skips paths already in the list, so selecting the same file twice counts it
                    // once.
                    if (!lbPlaylist.Items.Contains(filename))
                    {
                        lbPlaylist.Items.Add(filename);
                        Total_Tracks++;
                    }
                }
                lblTotalOne.Text = (Total_Tracks % 10).ToString();
                lblTotalTen.Text = (Total_Tracks / 10).ToString();

                // Selecting entry 0 before StartOperations() makes the first chosen file play at
                // once.
                lbPlaylist.SelectedIndex = 0;

                StartOperations();
            }
        }

        private void btnClosePlaylist_Click(object sender, RoutedEventArgs e)
        {
            btnClosePlaylist.Visibility = Visibility.Hidden;
            lbPlaylist.Visibility = Visibility.Hidden;
            PlaylistScreen.Visibility = Visibility.Hidden;
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            StopOperations();
            Stop_Was_Pressed = true;
        }

        private void lbPlaylist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbPlaylist.SelectedItem != null)
            {
                // Stopping first releases the current track before the double-clicked one is
                // loaded.
                mp.Stop();
                StartOperations();
            }
        }
        private void StopOperations()
        {
            mp.Stop();
            dispatcherTimer.Stop();
            lblTimeSecOne.Text = "0";
            lblTimeSecTen.Text = "0";
            lblTimeMinOne.Text = "0";
            lblTimeMinTen.Text = "0";

            sldProgress.Value = 0;

            // Unchecking the toggle raises its Unchecked handler, which also stops the timer and
            // pauses the element.
            btnPlayPause.IsChecked = false;
            lblFilename.Visibility = Visibility.Hidden;
            lblCurrentlyPlaying.Visibility = Visibility.Hidden;
        }

        private void StartOperations()
        {
            // Clearing the flag means that after a manual start, the end-of-list handling in
            // Media_Ended begins anew.
            Is_Reached_To_End = false;
            // SelectedItem must be non-null; a null selection throws here, before Source changes.
            mp.Source = new Uri(lbPlaylist.SelectedItem.ToString(), UriKind.RelativeOrAbsolute);
            lblFilename.Text = System.IO.Path.GetFileName(lbPlaylist.SelectedItem.ToString());
            lblFilename.Visibility = Visibility.Visible;
            lblCurrentlyPlaying.Visibility = Visibility.Visible;
            // The slider volume is copied again because a new source is opened and mute or volume
            // may have changed meanwhile.
            mp.Volume = sldVolume.Value;
            mp.Play();
            dispatcherTimer.Start();
            btnPlayPause.IsChecked = true;
            // Updates the current-track digits from the new selection, for example index 11 gives
            // 12, shown as 1 and 2.
            How_Many_Tracks();
        }
        /// <summary>
        /// Used only for the startup argument. It plays the path without a list lookup, does not
        /// touch Is_Reached_To_End, and writes 1 into the current and total ones digits directly.
        /// </summary>
        private void StartOperations(String str)
        {
            
            mp.Source = new Uri(str, UriKind.RelativeOrAbsolute);
            lblFilename.Text = System.IO.Path.GetFileName(str);
            lblFilename.Visibility = Visibility.Visible;
            lblCurrentlyPlaying.Visibility = Visibility.Visible;
            mp.Volume = sldVolume.Value;
            mp.Play();
            dispatcherTimer.Start();
            btnPlayPause.IsChecked = true;

            lblCurrentOne.Text = "1";
            lblTotalOne.Text = "1";
        }
        private void sldProgress_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves 5 seconds in its direction, whatever the size of Delta. The
            // slider keeps the value in its range before it is read back.
            if (e.Delta > 0)
            {
                sldProgress.Value += 5;
                // The cast drops fractional seconds, so a value of 12.8 seeks to 12 seconds.
                int sliderValue = (int)sldProgress.Value;

                TimeSpan ts = new TimeSpan(0, 0, 0, sliderValue);

                mp.Position = ts;
            }
            if (e.Delta < 0)
            {
                sldProgress.Value -= 5;
                int sliderValue = (int)sldProgress.Value;

                TimeSpan ts = new TimeSpan(0, 0, 0, sliderValue);

                mp.Position = ts;
            }
        }

        private void sldVolume_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // Any wheel movement on the volume slider unmutes, and clears the mute toggle to
                // match.
                mp.IsMuted = false;
                btnMute.IsChecked = false;
                // Each event changes volume by 0.025 of the element's 0–1 scale, so 40 steps span
                // the whole range.
                sldVolume.Value += 0.025;
                mp.Volume = sldVolume.Value;
            }
            if (e.Delta < 0)
            {
                mp.IsMuted = false;
                btnMute.IsChecked = false;
                sldVolume.Value -= 0.025;
                mp.Volume = sldVolume.Value;
            }

        }

        private void btnMute_Checked(object sender, RoutedEventArgs e)
        {
            mp.IsMuted = true;
        }

        private void btnMute_Unchecked(object sender, RoutedEventArgs e)
        {
            mp.IsMuted = false;
        }

        private void seekBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        private void seekBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            isDragging = false;
            // Seeking happens only on release, so a drag does not seek over and over while the
            // thumb moves.
            mp.Position = TimeSpan.FromSeconds(sldProgress.Value);
        }

        private void sldVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                mp.Volume = sldVolume.Value;
            }
            catch (Exception)
            {
                
            }
        }

        private void btnFF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each click raises playback speed by 0.1, so three clicks from 1.0 give 1.3.
                // Rewind lowers it the same way rather than playing backwards.
                mp.SpeedRatio += 0.1;
            }
            catch (Exception)
            {
            
            }
        }

        private void btnRewind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mp.SpeedRatio -= 0.1;
            }
            catch (Exception)
            {

            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Past the last entry the change either throws or leaves SelectedItem null. Any
                // exception is swallowed, and the current track keeps playing.
                lbPlaylist.SelectedIndex += 1;
                StartOperations();
            }
            catch (Exception)
            {
                
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // From the first entry the index becomes -1, so SelectedItem is null and
                // StartOperations throws before the source changes. The catch leaves the current
                // track playing.
                lbPlaylist.SelectedIndex -= 1;
                StartOperations();
            }
            catch (Exception)
            {
                
            }
        }


        private void How_Many_Tracks()
        {
                // SelectedIndex is 0-based while the display is 1-based.
                Current_Track = lbPlaylist.SelectedIndex + 1;
                lblCurrentOne.Text = (Current_Track % 10).ToString();
                lblCurrentTen.Text = (Current_Track / 10).ToString();
        }
        private void lbPlaylist_DragOver(object sender, DragEventArgs e)
        {
            bool shouldProceed = true;
            // The drop is refused unless every dragged path ends in .flac, compared without regard
            // to case, so one other file blocks the whole set.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                foreach (string file in files)
                {
                    if (Path.GetExtension(file).ToUpperInvariant() != ".FLAC")
                    {
                        shouldProceed = false;
                        break;
                    }
                }
            }
            else
            {
                shouldProceed = false;
            }
            if (!shouldProceed)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void lbPlaylist_Drop(object sender, DragEventArgs e)
        {
            // Appends the dropped paths without starting playback, skipping those already listed.
            string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            foreach (string file in files)
            {
                if (!lbPlaylist.Items.Contains(file))
                {
                    lbPlaylist.Items.Add(file);
                    Total_Tracks++;
                }
            }
            lblTotalOne.Text = (Total_Tracks % 10).ToString();
            lblTotalTen.Text = (Total_Tracks / 10).ToString();

        }

        private void lbPlaylist_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Selecting the old index again after removal moves the selection onto the entry
                // that slid into that slot.
                int tempNum = lbPlaylist.SelectedIndex;
                lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
                lbPlaylist.SelectedIndex = tempNum;
            }

        }

        private void btnAddFileToList_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Filter = "FLAC Files|*.flac";
            op.Multiselect = true;

            if (op.ShowDialog() == true)
            {
                foreach (String filename in op.FileNames)
                {
                    if (!lbPlaylist.Items.Contains(filename))
                    {
                        lbPlaylist.Items.Add(filename);
                        Total_Tracks++;
                    }
                }
                lblTotalOne.Text = (Total_Tracks % 10).ToString();
                lblTotalTen.Text = (Total_Tracks / 10).ToString();
            }
        }

        private void btnRemoveFileFromList_Click(object sender, RoutedEventArgs e)
        {
            int tempNum = lbPlaylist.SelectedIndex;
            lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
            lbPlaylist.SelectedIndex = tempNum;
        }

        private void btnMoveToTop_Click(object sender, RoutedEventArgs e)
        {
            // No selection and the first entry are left alone. Otherwise the entry moves up one
            // place, for example from index 3 to 2, and stays selected.
            if (lbPlaylist.SelectedIndex == -1 || lbPlaylist.SelectedIndex == 0) { }
            else
            {
                string tempObj = lbPlaylist.SelectedItem.ToString();
                int tempNum = lbPlaylist.SelectedIndex;
                lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
                lbPlaylist.Items.Insert(tempNum - 1, tempObj);

                lbPlaylist.SelectedIndex = tempNum - 1;
            }
        }

        private void btnMoveToBottom_Click(object sender, RoutedEventArgs e)
        {

            // No selection and the last entry are left alone. Otherwise the entry moves down one
            // place and stays selected.
            if (lbPlaylist.SelectedIndex == -1 || lbPlaylist.SelectedIndex == lbPlaylist.Items.Count - 1) { }
            else
            {
                string tempObj = lbPlaylist.SelectedItem.ToString();
                int tempNum = lbPlaylist.SelectedIndex;
                lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
                lbPlaylist.Items.Insert(tempNum + 1, tempObj);

                lbPlaylist.SelectedIndex = tempNum + 1;
            }
      
        }

        private void btnOpenPlaylist_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.DefaultExt = ".m3u";
            op.Filter = "Playlist files|*.m3u";

            if (op.ShowDialog() == true)
            {
                using (StreamReader str = new StreamReader(op.FileName))
                {
                    // The first line must be exactly #EXTM3U, or nothing is loaded.
                    if ((str.ReadLine()) != "#EXTM3U")
                    {
                        MessageBox.Show("This is not a standard playlist!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        while (str.Peek() != -1)
                        {
                            var checkLine = str.ReadLine();
                            // Only the line that follows each #EXTINF line is taken as a path. All
                            // other lines are skipped, and entries are appended to the current
                            // list.
                            if (checkLine.StartsWith("#EXTINF", StringComparison.Ordinal))
                            {
                                lbPlaylist.Items.Add(str.ReadLine());
                            }
                        }
                    }
                }
            }
        }

        private void btnSavePlaylist_Click(object sender, RoutedEventArgs e)
        {
            if (lbPlaylist.Items.IsEmpty)
            {
                MessageBox.Show("Nothing to save!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else 
            {
                SaveFileDialog sav = new SaveFileDialog();
                sav.DefaultExt = ".m3u";
                sav.FileName = "Playlist1";
                sav.Filter = "Playlist files (.m3u)|*.m3u";

                if (sav.ShowDialog() == true)
                {
                    using (StreamWriter str = new StreamWriter(sav.FileName))
                    {
                        // The layout (header, then an #EXTINF: line, the path and a blank line for
                        // each entry) is what btnOpenPlaylist_Click reads back.
                        str.WriteLine("#EXTM3U");
                        foreach (string obj in lbPlaylist.Items)
                        {
                            str.WriteLine("#EXTINF:");
                            str.WriteLine(obj);
                            str.WriteLine("");
                        }
                        str.Close();
                    }
                }
            }
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to the system to open.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }        
    }
}
