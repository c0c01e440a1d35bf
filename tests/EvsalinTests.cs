/*
 * Exercises the settings dialog and the hashing helper through what they show and store. Each test
 * starts and ends with the current user's Evsalin registry key deleted, builds a dialog over a
 * plain parent form, finds controls by type inside the dialog's single group box, and compares
 * displayed values with registry values. Modal message boxes raised by a click or call are closed
 * by a polling timer, so the code that raised them can return. The hashing tests compare fixed hex
 * digests and expect an error box for null input.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The dialogs and the registry key are shared by every test, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evsalin.Tests
{
    public class SettingsFormTests : IDisposable
    {
        /// <summary>
        /// Path under HKEY_CURRENT_USER that the dialog reads and writes; setup and teardown both
        /// remove it.
        /// </summary>
        private const string Key = @"SOFTWARE\Evsalin";

        public SettingsFormTests()
        {
            // Passing false makes a missing key a no-op instead of an exception, so each test
            // begins with no stored settings.
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        }

        // The four numeric controls in the order the dialog adds them: start delay, volume, repeat
        // count, repeat delay.
        private static System.Windows.Forms.NumericUpDown[] NumericUpDowns(SettingsForm form)
        {
            // OfType keeps the Controls order, so the indexes used in the save test depend on the
            // order the dialog adds these controls.
            return Group(form).Controls.OfType<System.Windows.Forms.NumericUpDown>().ToArray();
        }

        private static decimal[] Numbers(SettingsForm form)
        {
            return NumericUpDowns(form).Select(n => n.Value).ToArray();
        }

        private static System.Windows.Forms.GroupBox Group(SettingsForm form)
        {
            // Single throws if the dialog has no group box or more than one, which fails the test
            // at the lookup.
            return form.Controls.OfType<System.Windows.Forms.GroupBox>().Single();
        }

        private static System.Windows.Forms.ComboBox Engine(SettingsForm form)
        {
            return Group(form).Controls.OfType<System.Windows.Forms.ComboBox>().Single();
        }

        private static System.Windows.Forms.CheckBox TopMost(SettingsForm form)
        {
            return Group(form).Controls.OfType<System.Windows.Forms.CheckBox>().Single();
        }

        private static System.Windows.Forms.Button Button(SettingsForm form, string text)
        {
            // Buttons are found by their caption, so renaming one makes Single throw here.
            return form.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == text);
        }

        [Fact]
        public void OpensWithStoredValuesAndParentsTopMost()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                // Delays are stored as whole tenths: 25 is shown as 2.5 and 35 as 3.5, while
                // volume and repeat count are stored as displayed.
                key.SetValue("StartDelay", 25);
                key.SetValue("VolumeAdjustment", 40);
                key.SetValue("RepeatCount", 3);
                key.SetValue("RepeatDelay", 35);
                // The engine is stored as an index into the combo items, so 1 selects "MP3".
                key.SetValue("Engine", 1);
                key.SetValue("TopMost", 1);
            }
            using (System.Windows.Forms.Form parent = new System.Windows.Forms.Form())
            {
                // The dialog is expected to take TopMost from this parent.
                parent.TopMost = true;
                using (SettingsForm form = new SettingsForm(parent))
                {
                    Assert.Equal("설정", form.Text);
                    Assert.Equal("호출음성 설정", Group(form).Text);
                    Assert.True(form.TopMost);
                    Assert.Equal(new decimal[] { 2.5M, 40, 3, 3.5M }, Numbers(form));
                    Assert.Equal("MP3", Engine(form).SelectedItem);
                    Assert.Equal(new object[] { "Windows TTS", "MP3" }, Engine(form).Items.Cast<object>());
                    Assert.True(TopMost(form).Checked);
                    Assert.Equal("항상 위에 표시", TopMost(form).Text);
                }
            }
        }

        [Fact]
        public void MissingValuesTakeLoadSettingsDefaultsAndMissingKeyTheConstructors()
        {
            using (System.Windows.Forms.Form parent = new System.Windows.Forms.Form())
            {
                using (SettingsForm form = new SettingsForm(parent))
                {
                    Assert.False(form.TopMost);
                    // With no key at all, the controls keep their initial values: zeros, a repeat
                    // count of 1 and no engine selected.
                    Assert.Equal(new decimal[] { 0, 0, 1, 0 }, Numbers(form));
                    Assert.Equal(-1, Engine(form).SelectedIndex);
                    Assert.False(TopMost(form).Checked);
                }
                // The key now exists but holds no values, so each read falls back to a default:
                // 1.0, 20, 1, 0.1 and the first engine.
                Registry.CurrentUser.CreateSubKey(Key).Close();
                using (SettingsForm form = new SettingsForm(parent))
                {
                    Assert.Equal(new decimal[] { 1.0M, 20, 1, 0.1M }, Numbers(form));
                    Assert.Equal("Windows TTS", Engine(form).SelectedItem);
                    Assert.False(TopMost(form).Checked);
                }
            }
        }

        [Fact]
        public void SaveWritesTenthsShowsNoticeClosesAndReopensWithSavedValues()
        {
            using (System.Windows.Forms.Form parent = new System.Windows.Forms.Form())
            {
                SettingsForm form = new SettingsForm(parent);
                // Show, unlike ShowDialog, returns at once, so the test can set values and click
                // buttons itself.
                form.Show();
                System.Windows.Forms.NumericUpDown[] numbers = NumericUpDowns(form);
                numbers[0].Value = 2.5M;
                numbers[1].Value = 40;
                numbers[2].Value = 3;
                numbers[3].Value = 3.5M;
                Engine(form).SelectedIndex = 1;
                TopMost(form).Checked = true;
                System.Windows.Forms.Form noticeOwner = null;
                // The save notice is modal, so PerformClick blocks until it closes; the timer
                // closes it from within its message loop and records its owner.
                using (CloseBoxWhenShown("알림", box => noticeOwner = box.Owner))
                {
                    Button(form, "저장").PerformClick();
                }
                Assert.Same(form, noticeOwner);
                Assert.True(form.IsDisposed);

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
                {
                    // Read back as ints, confirming the tenths conversion (2.5 to 25) and that the
                    // engine index and the TopMost flag are stored as integers.
                    Assert.Equal(new object[] { 25, 40, 3, 35, 1, 1 },
                        new[] { "StartDelay", "VolumeAdjustment", "RepeatCount", "RepeatDelay", "Engine", "TopMost" }.Select(name => key.GetValue(name)));
                }
                using (SettingsForm again = new SettingsForm(parent))
                {
                    Assert.Equal(new decimal[] { 2.5M, 40, 3, 3.5M }, Numbers(again));
                    Assert.Equal(1, Engine(again).SelectedIndex);
                    Assert.True(TopMost(again).Checked);
                }
            }
        }

        [Fact]
        public void CancelClosesWithoutWriting()
        {
            using (System.Windows.Forms.Form parent = new System.Windows.Forms.Form())
            {
                SettingsForm form = new SettingsForm(parent);
                form.Show();
                Button(form, "취소").PerformClick();
                Assert.True(form.IsDisposed);
                // Cancel must not create the key, so OpenSubKey returns null.
                Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
            }
        }

        // Closes the first open form captioned `caption` from inside its modal loop, after handing
        // it to `seen`.
        internal static System.Windows.Forms.Timer CloseBoxWhenShown(string caption, Action<System.Windows.Forms.Form> seen)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            // A Forms timer ticks only while a message loop runs on this thread, which the modal
            // box supplies; it checks every 100 ms.
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                System.Windows.Forms.Form box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Text == caption);
                if (box != null)
                {
                    // Stopping before closing keeps a later tick from acting on another form with
                    // the same caption.
                    timer.Stop();
                    seen(box);
                    box.Close();
                }
            };
            timer.Start();
            return timer;
        }
    }

    public class UtilTests
    {
        [Fact]
        public void HashesUtf8AsLowercaseHex()
        {
            // Expected digests are lowercase hex; the Korean input checks that the text is hashed
            // as multibyte UTF-8.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Util.ComputeSha256Hash("abc"));
            Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", Util.ComputeSha256Hash(""));
            Assert.Equal("2c68318e352971113645cbc72861e1ec23f48d5baa5f9b405fed9dddca893eb4", Util.ComputeSha256Hash("안녕하세요"));
        }

        [Fact]
        public void NullShowsErrorBoxAndReturnsEmpty()
        {
            System.Windows.Forms.Form error = null;
            // The timer must be started before the call, because the error box is modal and the
            // call does not return until it closes.
            using (SettingsFormTests.CloseBoxWhenShown("오류", box => error = box))
            {
                Assert.Equal(string.Empty, Util.ComputeSha256Hash(null));
            }
            Assert.NotNull(error);
        }
    }
}
