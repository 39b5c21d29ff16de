/*
 * Tests drive key input from the settings dialogs down to the per-frame key flags. Key presses
 * reach KeyConfigForm through ProcessCmdKey, and held keys reach the game through
 * DX.SetHitKeyState followed by KeyManager.Update. Bindings come from the KeyConfig setting and
 * are read by KeyManager.LoadSetting, so LoadSetting must run after the setting changes. Likewise
 * Update must run after SetHitKeyState and before any flag is read. Tests that touch
 * Properties.Settings keep the old value and write it back in finally, then release every key so
 * later tests start with nothing held.
 */
using System.Linq;
using System.Windows.Forms;
using DxLibDLL;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.Secenes.MenuScenes.Options;
using Xunit;

namespace Kowaris_ex.Tests
{
    public class KeyInputTests
    {
        /// <summary>キーコンフィグのフォームに、押されたキーを渡せるようにしたもの</summary>
        private class PressableKeyConfigForm : KeyConfigForm
        {
            /// <summary>
            /// Sends one key through the form's command-key handling, with a default Message beside
            /// it; the result says whether the form consumed the key.
            /// </summary>
            public bool Press(Keys key)
            {
                var msg = new Message();
                return ProcessCmdKey(ref msg, key);
            }
        }

        /// <summary>
        /// Single throws when no button, or more than one button, carries the caption, so a renamed
        /// or duplicated button fails the test here.
        /// </summary>
        private static Button FindButton(Form form, string text) => form.Controls.OfType<Button>().Single(button => button.Text == text);

        [Fact]
        public void KeyConfigDialogSavesAChangedKeyThatTheGameThenReads()
        {
            var settings = Properties.Settings.Default;
            // The saved binding string is kept so the finally block can put the user's
            // configuration back exactly.
            string keyConfig = settings.KeyConfig;
            try
            {
                using (var form = new PressableKeyConfigForm())
                {
                    form.Show();
                    // The ListView indexer takes the item's key, so the row named after LeftRotate
                    // is selected before "変更" starts waiting for a key.
                    form.Controls.OfType<ListView>().Single().Items[nameof(KeyManager.LeftRotate)].Selected = true;
                    FindButton(form, "変更").PerformClick();
                    Assert.True(form.Press(Keys.A));
                    FindButton(form, "OK").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }

                // The form only writes the setting, so KeyManager must reload it before A can act
                // as LeftRotate.
                KeyManager.LoadSetting();
                DX.SetHitKeyState(DX.KEY_INPUT_A);
                KeyManager.Update();
                // With A held on the first Update after the reload, LeftRotate counts as newly
                // pressed, and its display text is the bound key's name.
                Assert.True(KeyManager.LeftRotate.IsNewPress);
                Assert.Equal("A", KeyManager.LeftRotate.ToString());
            }
            finally
            {
                // Restoring the setting alone is not enough: it is saved, reloaded into
                // KeyManager, and an empty key state is pushed through Update so no key stays
                // held.
                settings.KeyConfig = keyConfig;
                settings.Save();
                KeyManager.LoadSetting();
                DX.SetHitKeyState();
                KeyManager.Update();
            }
        }

        [Fact]
        public void NameDialogRefusesABlankNameAndSavesAGoodOne()
        {
            var settings = Properties.Settings.Default;
            string playerName = settings.PlayerName;
            try
            {
                // Without the cancel button, OK is the only way the dialog closes, and it is
                // reached through AcceptButton.
                using (var form = new PlayerNameSettingForm { ShowCancel = false })
                {
                    form.Show();
                    var nameBox = form.Controls.OfType<TextBox>().Single();
                    var okButton = (Button)form.AcceptButton;

                    // A name made only of spaces is refused: the dialog result stays not OK and
                    // the stored name is untouched.
                    nameBox.Text = "   ";
                    okButton.PerformClick();
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                    Assert.Equal(playerName, settings.PlayerName);

                    // Surrounding spaces are trimmed before saving, so " たろう " is stored as "たろう".
                    nameBox.Text = " たろう ";
                    okButton.PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal("たろう", settings.PlayerName);
                }
            }
            finally
            {
                settings.PlayerName = playerName;
                settings.Save();
            }
        }

        [Fact]
        public void AKeyIsNewOnItsFirstFrameAndRepeatsAtItsOwnRateWhileHeld()
        {
            var key = KeyManager.LeftRotate;
            DX.SetHitKeyState(key.Code);
            // The key is held for 40 consecutive Updates, and each frame's flags are recorded with
            // its 1-based frame number.
            var frames = Enumerable.Range(1, 40).Select(frame =>
            {
                KeyManager.Update();
                return (Frame: frame, key.IsNewPress, key.IsKeepPress, key.IsKeepPressFast, key.IsKeepPressSlow, AnyKey: KeyInfo.CheckAnyKey());
            }).ToList();

            Assert.Equal(new[] { 1 }, frames.Where(f => f.IsNewPress && f.AnyKey).Select(f => f.Frame));
            // Normal repeat fires on the first frame, again at frame 20, then every 6 frames: 26,
            // 32, 38.
            Assert.Equal(new[] { 1, 20, 26, 32, 38 }, frames.Where(f => f.IsKeepPress).Select(f => f.Frame));
            // Range(5, 16) gives 5..20, and doubled that is 10..40, so fast repeat starts at frame
            // 10 and fires every second frame.
            Assert.Equal(new[] { 1 }.Concat(Enumerable.Range(5, 16).Select(n => n * 2)), frames.Where(f => f.IsKeepPressFast).Select(f => f.Frame));
            // Slow repeat fires on the first frame, then at frame 30, then 10 frames later at 40.
            Assert.Equal(new[] { 1, 30, 40 }, frames.Where(f => f.IsKeepPressSlow).Select(f => f.Frame));
            // CheckAnyKey reports only the first frame of a hold, not the frames where the key
            // stays down.
            Assert.DoesNotContain(frames.Skip(1), f => f.AnyKey);

            DX.SetHitKeyState();
            KeyManager.Update();
            Assert.False(key.IsPress || key.IsKeepPress);

            // Pressing again after one released frame counts as a new press.
            DX.SetHitKeyState(key.Code);
            KeyManager.Update();
            Assert.True(key.IsNewPress);

            // Releases the key so the shared KeyManager state does not leak into other tests.
            DX.SetHitKeyState();
            KeyManager.Update();
        }

        [Fact]
        public void BindingsComeFromTheSettingsAndMissingOrEmptyOnesAreTheDefaults()
        {
            var settings = Properties.Settings.Default;
            string keyConfig = settings.KeyConfig;
            try
            {
                // Only OK is bound in the JSON; Cancel is missing and falls back to its default,
                // which Escape triggers.
                settings.KeyConfig = "{\"OK\":\"SPACE\"}";
                KeyManager.LoadSetting();
                DX.SetHitKeyState(DX.KEY_INPUT_SPACE, DX.KEY_INPUT_ESCAPE);
                KeyManager.Update();
                Assert.True(KeyManager.OK.IsNewPress && KeyManager.Cancel.IsNewPress);
                Assert.Equal("Space", KeyManager.OK.ToString());

                // An empty configuration gives every default, shown as Enter for OK and Esc for
                // Cancel.
                settings.KeyConfig = "";
                KeyManager.LoadSetting();
                Assert.Equal("Enter 決定  Esc 戻る", $"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");
            }
            finally
            {
                settings.KeyConfig = keyConfig;
                KeyManager.LoadSetting();
                DX.SetHitKeyState();
                KeyManager.Update();
            }
        }
    }
}
