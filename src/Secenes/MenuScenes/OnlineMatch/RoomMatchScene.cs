/*
 * Runs the lobby of an online room match. It either creates a room as its owner or joins one by an
 * ID typed into a dialog, then asks RoomMatchManager for updates once per CheckKey call. The
 * constructor lays out every panel and text. CheckKey runs a small state machine of flags (waiting
 * while ready, rule editing, team error, member removal, room close, disconnect, countdown), and
 * only the first open panel in its chain takes input. DrawWait draws the overlay for the same
 * state. When the local player and every paired entry are ready, a countdown runs, and CloseScene
 * then builds battle setup data for the game scene, or returns to the online menu after a logout.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.KeyInput;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Kowaris_ex.Secenes.MenuScenes.OnlineMatch
{
    /// <summary>
    /// Shared lobby scene for the room owner and for joining members; the constructor argument
    /// picks the role for the scene's whole lifetime.
    /// </summary>
    class RoomMatchScene : FadeScene
    {
        /// <summary>
        /// Index order matters: CheckKey treats 0 as ready/start, 1 as rule settings and 2 as
        /// remove member, and any later index closes the room. ValidStates[0] and [2] are switched
        /// on and off by index.
        /// </summary>
        private readonly string[] OwnerMenuItemTexts = new string[]
        {
            "対戦を開始する",
            "対戦ルール設定",
            "メンバーを退出させる",
            "部屋を解散する",
        };

        /// <summary>
        /// Index 0 is ready for both roles; index 1 falls through to the final branch of the OK
        /// handling in CheckKey, which logs out and leaves the scene.
        /// </summary>
        private readonly string[] MemberMenuItemTexts = new string[]
        {
            "対戦準備OK",
            "退室する"
        };

        private readonly MenuItemManager MenuItemMng = new MenuItemManager();

        /// <summary>
        /// Read-only shortcut; every write goes to MenuItemMng.SelectedIndex directly.
        /// </summary>
        private int SelectedIndex
        {
            get => MenuItemMng.SelectedIndex;
        }

        /// <summary>
        /// The local player's handicap. Each level change is sent to the room, shown in the owner
        /// or member row, and handed to the game scene in CloseScene.
        /// </summary>
        private readonly HandicapSettings Handicap = new HandicapSettings();

        private readonly DxString HandicapText = new DxString("ハンデ設定", DxStringSize.Default);
        private readonly DxString HandicapLevelText = new DxString(DxStringSize.Default);
        /// <summary>
        /// The gray arrow copies take the plain arrows' positions and are drawn instead of them
        /// when the level cannot move that way or input is locked.
        /// </summary>
        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
        private readonly DxString HandicapContentText = new DxString(DxStringSize.Default);


        /// <summary>
        /// Assigned only after room creation or entry succeeds, so it stays null when the
        /// constructor returns early.
        /// </summary>
        private readonly KeyInfoMessagePanel KeyInfoPanel;

        private readonly DxImage BackImage = DxResources.GreenBlueBackImage.Clone();
        private readonly DxImage MenuTitleImage = DxResources.GreenBlueMenuImage.Clone();
        private readonly DxString MenuTitleText = new DxString("ルームマッチ", DxStringSize.Default);

        private readonly DxImage OwnerNamePanel = DxResources.LongWhitePanelImage.Clone();
        private readonly DxString OwnerNameText = new DxString(DxStringSize.Default);
        private readonly DxRectangle OwnerTeamRect = new DxRectangle();

        private readonly DxImage MemberPlayerNamePanel = DxResources.LargeWhitePanelImage.Clone();
        private readonly DxString MemberText = new DxString("メンバー", DxStringSize.Default);
        /// <summary>
        /// Four member rows. SetNameText fills one row per paired entry (the owner's own entry
        /// excluded on the member side), so the room's entries must fit in these slots.
        /// </summary>
        private readonly DxString[] MemberNameText = new DxString[4];
        private readonly DxRectangle[] MemberTeamRect = new DxRectangle[4];

        private readonly DxImage RoomIdPanel = DxResources.LongWhitePanelImage.Clone();
        private readonly DxString RoomIdText = new DxString(DxStringSize.Default);
        private readonly DxString MatchRuleText = new DxString(DxStringSize.Small);

        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
        private readonly DxSound RoomEnterSound = DxResources.ComboSound2.Clone();
        private readonly DxSound ChimeSound = DxResources.ChimeSound.Clone();
        private readonly DxSound FailureSound = DxResources.FailureSound.Clone();
        private readonly DxSound CountDownSound = DxResources.ComboSound1.Clone();

        private readonly OKPanel Ok = new OKPanel();
        private readonly YesNoPanel YesNo = new YesNoPanel();
        private readonly RoomMemberRemove MemberRemove = new RoomMemberRemove();

        /// <summary>
        /// Last seen PairsData count. Each update compares it with the new count to choose between
        /// the join and the leave sound.
        /// </summary>
        private int MemberCount;
        /// <summary>
        /// Non-null only while the owner's rule editor is open; CheckKey and DrawWait route input
        /// and drawing to it then.
        /// </summary>
        private RoomMatchRuleEdit RuleEdit;
        private readonly bool IsOwner;

        /// <summary>
        /// Set true only at the end of a successful setup; a failed create, a cancelled ID dialog
        /// or a failed entry returns early and leaves it false.
        /// </summary>
        public bool Enabled;
        /// <summary>
        /// When set, CloseScene returns to the online menu instead of starting a game.
        /// </summary>
        private bool IsLogout;
        private bool IsMatchOk;
        private bool IsDisconnectConfirm;
        private bool IsRoomCloseConfirm;
        private bool IsDisconnected;
        private bool IsTeamSettingError;
        /// <summary>
        /// Set once everyone is ready; from then on CheckKey only advances MatchStartCount.
        /// </summary>
        private bool IsMatchingCompleted;
        private int MatchStartCount;

        public RoomMatchScene(bool isCreate)
        {
            IsOwner = isCreate;

            if (IsOwner)
            {
                // A failed creation plays the failure sound, shows an error box and returns before
                // any layout is done.
                if (!RoomMatchManager.CreateRoom())
                {
                    FailureSound.Play();
                    MessageBox.Show("ログインできませんでした", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                KeyInfoPanel = new KeyInfoMessagePanel(
                    $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
                    $"{KeyManager.MenuLeft}{KeyManager.MenuRight} ハンデ切替\n" +
                    $"{KeyManager.OK} 決定  {KeyManager.Cancel} 部屋を解散する");
            }
            else
            {
                // A cancelled ID dialog returns without sound or message; the dialog is disposed
                // either way.
                using (var form = new RoomIdSettingForm())
                {
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    if (!RoomMatchManager.EnterRoom(form.RoomId))
                    {
                        FailureSound.Play();
                        MessageBox.Show("ルームに入室できませんでした", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                KeyInfoPanel = new KeyInfoMessagePanel(
                    $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
                    $"{KeyManager.MenuLeft}{KeyManager.MenuRight} ハンデ切替\n" +
                    $"{KeyManager.OK} 決定  {KeyManager.Cancel} 退室する");
            }

            // Seeded here so that members already present at entry don't trigger the join sound on
            // the first update.
            MemberCount = RoomMatchManager.PairsData.Count;
            Enabled = true;

            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);

            OwnerNamePanel.Location = new Point(0, MenuTitleImage.Height);
            int alpha = 191;
            OwnerNamePanel.Alpha = alpha;

            // Size of the team colour bar behind each name row: window width minus 30, 23 pixels
            // high.
            Size panelSize = new Size(Program.WindowSize.Width - 30, 23);

            MemberPlayerNamePanel.Location = new Point(0, OwnerNamePanel.Y + OwnerNamePanel.Height);
            MemberPlayerNamePanel.Alpha = alpha;

            MemberText.Location = new Point(MemberPlayerNamePanel.X + 15, MemberPlayerNamePanel.Y + 8);
            MemberText.StringColor = DxColor.Black;

            // Rows are spaced 26 pixels below the "member" label: row 0 sits at label Y + 26 and
            // row 3 at label Y + 104.
            for (int i = 0; i < MemberNameText.Length; i++)
            {
                DxString str = new DxString(DxStringSize.Default)
                {
                    Location = new Point(MemberText.Location.X, MemberText.Y + 26 * (i + 1)),
                    StringColor = DxColor.Black
                };

                MemberNameText[i] = str;

                // Each team bar starts at its row's text location, so the colour sits behind the
                // name.
                DxRectangle rect = new DxRectangle()
                {
                    Location = str.Location,
                    Size = panelSize,
                    Alpha = 153
                };
                MemberTeamRect[i] = rect;
            }

            // Fills the name strings first; the owner text is then centred in its panel and its
            // team bar copies the resulting location.
            SetNameText();


            OwnerNameText.DrawingArea = new Rectangle(OwnerNamePanel.Location, OwnerNamePanel.Size);
            OwnerNameText.SetMiddle(15);

            OwnerTeamRect.Location = OwnerNameText.Location;
            OwnerTeamRect.Size = panelSize;
            OwnerTeamRect.Alpha = 153;

            // Anchored to the bottom edge of the window; the rule text shares this panel and is
            // placed to the right of the room ID.
            RoomIdPanel.Location = new Point(0, Program.WindowSize.Height - RoomIdPanel.Height);
            RoomIdPanel.Alpha = alpha;

            RoomIdText.StringColor = DxColor.Red;
            RoomIdText.DrawingArea = new Rectangle(RoomIdPanel.Location, RoomIdPanel.Size);
            RoomIdText.DrawingString = "[ルームID " + RoomMatchManager.RoomId + "]";
            RoomIdText.SetMiddle(15);

            MatchRuleText.StringColor = DxColor.Black;
            MatchRuleText.DrawingArea = new Rectangle(RoomIdPanel.Location, RoomIdPanel.Size);

            SetRuleText();

            // The menu takes the right half of the window, between the bottom of the member panel
            // and the top of the room ID panel.
            int x = Program.WindowSize.Width / 2;
            int y = MemberPlayerNamePanel.Y + MemberPlayerNamePanel.Height;
            int w = Program.WindowSize.Width / 2;
            int h = Program.WindowSize.Height - RoomIdPanel.Height - y;
            MenuItemMng.DrawingArea = new Rectangle(x, y, w, h);

            if (IsOwner)
            {
                MenuItemMng.MenuItemTexts = OwnerMenuItemTexts;
            }
            else
            {
                MenuItemMng.MenuItemTexts = MemberMenuItemTexts;
            }

            MenuItemMng.Init();

            if (IsOwner)
            {
                // A new room has no members, so start and remove member begin disabled and the
                // cursor starts on rule settings; CheckKey enables them once PairsData has
                // entries.
                MenuItemMng.ValidStates[0] = false;
                MenuItemMng.ValidStates[2] = false;
                MenuItemMng.SelectedIndex = 1;
            }
            else
            {
                MenuItemMng.SelectedIndex = 0;
            }


            // The handicap block takes the left half, starting 15 pixels below the member panel,
            // with a heading one menu item high.
            x = 0;
            h = MenuItemMng.MenuItemHeight;
            y += 15;
            var area = new Rectangle(x, y, w, h);
            HandicapText.DrawingArea = area;
            HandicapText.SetMiddleCenter();
            HandicapText.StringColor = DxColor.Black;


            // The level line sits 30 pixels below the heading; the arrows share its area and are
            // inset 30 pixels from each side.
            area.Location = new Point(x, y + 30);
            HandicapLevelText.DrawingArea = area;
            HandicapLevelText.StringColor = DxColor.Black;

            LeftArrow.DrawingArea = area;
            LeftArrow.SetMiddle(area.X + 30);
            GrayLeftArrow.Location = LeftArrow.Location;

            RightArrow.DrawingArea = area;
            RightArrow.SetMiddle(area.Right - RightArrow.Width - 30);
            GrayRightArrow.Location = RightArrow.Location;

            h = Program.WindowSize.Height - RoomIdPanel.Height - y;
            area = new Rectangle(x, area.Bottom, w, h);
            HandicapContentText.DrawingArea = area;
            HandicapContentText.StringColor = DxColor.Black;
            SetHandicap();

            YesNo.YesText = "はい";
            YesNo.NoText = "いいえ";
        }

        /// <summary>
        /// Builds the bracketed rule line from the manager's current settings. For LineRace the
        /// line count is put directly in front of the rule name; " EX" and the team match suffix
        /// are added only when those options are on. It runs after every update, so rule changes
        /// made by the owner show up for members.
        /// </summary>
        private void SetRuleText()
        {
            string rule = CpuMatchRuleSettings.GetRuleName(RoomMatchManager.Rule);
            if (RoomMatchManager.Rule == MatchRule.LineRace)
            {
                rule = RoomMatchManager.Line + rule;
            }

            string mode = CpuMatchRuleSettings.GetModeName(RoomMatchManager.Mode);
            string exSkill = RoomMatchManager.ExSkill ? " EX" : "";
            string team = RoomMatchManager.IsTeamMatch ? " チーム戦" : "";

            MatchRuleText.DrawingString = $"[{rule} {mode}{exSkill}{team}]";
            // Placed 10 pixels to the right of the room ID text, so the room ID must be laid out
            // first.
            MatchRuleText.SetMiddle(RoomIdText.X + RoomIdText.Width + 10);
        }

        /// <summary>
        /// Rebuilds the owner row and the member rows from the local state and PairsData. On the
        /// owner side the local player fills the owner row and every paired entry fills member rows
        /// in enumeration order. On the member side the local player takes row 0, the entry flagged
        /// IsRoomOwner goes to the owner row, and the other entries follow.
        /// </summary>
        private void SetNameText()
        {
            var settings = Settings.Default;

            string handi = $"[{HandicapSettings.GetLevelString(Handicap.Level)}]";
            string matchOk = IsMatchOk ? "[対戦準備OK]" : "";

            int i = 0;

            // Ready players are drawn white during a team match and in the default green
            // otherwise; players who are not ready stay black.
            DxColor matchOkColor = RoomMatchManager.IsTeamMatch ? DxColor.White : DxColor.DefaultGreenBlock;

            if (IsOwner)
            {
                OwnerNameText.DrawingString = $"オーナー {settings.PlayerName} {handi} {matchOk}";
                OwnerNameText.StringColor = IsMatchOk ? matchOkColor : DxColor.Black;
                OwnerTeamRect.RectangleColor = TeamColorUtility.GetTeamDxColor(RoomMatchManager.Team);

                foreach (var room in RoomMatchManager.PairsData)
                {
                    string memberHandi = $"[{HandicapSettings.GetLevelString(room.Value.HandicapLevel)}]";
                    string memberMatchOk = room.Value.IsMatchOk ? "[対戦準備OK]" : "";
                    MemberNameText[i].DrawingString = $"{room.Value.Name} {memberHandi} {memberMatchOk}";
                    MemberNameText[i].StringColor = room.Value.IsMatchOk ? matchOkColor : DxColor.Black;
                    MemberTeamRect[i].RectangleColor = TeamColorUtility.GetTeamDxColor(room.Value.Team);
                    i++;
                }
            }
            else
            {
                MemberNameText[i].DrawingString = $"{settings.PlayerName} {handi} {matchOk}";
                MemberNameText[i].StringColor = IsMatchOk ? matchOkColor : DxColor.Black;
                MemberTeamRect[i].RectangleColor = TeamColorUtility.GetTeamDxColor(RoomMatchManager.Team);
                i++;

                foreach (var room in RoomMatchManager.PairsData)
                {
                    string roomHandi = $"[{HandicapSettings.GetLevelString(room.Value.HandicapLevel)}]";
                    string roomMatchOk = room.Value.IsMatchOk ? "[対戦準備OK]" : "";

                    if (room.Value.IsRoomOwner)
                    {
                        OwnerNameText.DrawingString = $"オーナー {room.Value.Name} {roomHandi} {roomMatchOk}";
                        OwnerNameText.StringColor = room.Value.IsMatchOk ? matchOkColor : DxColor.Black;
                        OwnerTeamRect.RectangleColor = TeamColorUtility.GetTeamDxColor(room.Value.Team);
                    }
                    else
                    {
                        MemberNameText[i].DrawingString = $"{room.Value.Name} {roomHandi} {roomMatchOk}";
                        MemberNameText[i].StringColor = room.Value.IsMatchOk ? matchOkColor : DxColor.Black;
                        MemberTeamRect[i].RectangleColor = TeamColorUtility.GetTeamDxColor(room.Value.Team);
                        i++;
                    }
                }
            }

            // Clears the unused rows. DrawWait stops drawing team bars at the first empty row, so
            // leftover names or bars from departed players would otherwise remain.
            for (int j = i; j < MemberNameText.Length; j++)
            {
                MemberNameText[j].DrawingString = "";
            }
        }

        private void SetHandicap()
        {
            HandicapLevelText.DrawingString = Handicap.GetLevelString();
            HandicapLevelText.SetMiddleCenter();
            HandicapContentText.DrawingString = Handicap.GetContentString();
            // The description is centred horizontally 10 pixels below the top of its area, under
            // the level line.
            HandicapContentText.SetCenter(HandicapContentText.DrawingArea.Y + 10);
        }

        /// <summary>
        /// Draws back to front: background, title, key help, panels, team bars, names, menu,
        /// handicap block and room line, then at most one overlay.
        /// </summary>
        protected override void DrawWait()
        {
            BackImage.Draw();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();

            OwnerNamePanel.DrawAlpha();
            MemberPlayerNamePanel.DrawAlpha();

            if (RoomMatchManager.IsTeamMatch)
            {
                OwnerTeamRect.DrawAlpha();

                for (int i = 0; i < MemberNameText.Length; i++)
                {
                    if (string.IsNullOrEmpty(MemberNameText[i].DrawingString))
                    {
                        break;
                    }
                    MemberTeamRect[i].DrawAlpha();
                }
            }

            OwnerNameText.Draw();
            MemberText.Draw();

            Array.ForEach(MemberNameText, member =>
            {
                member.Draw();
            });

            MenuItemMng.Draw();

            HandicapText.Draw();
            HandicapLevelText.Draw();
            // The arrows turn gray at a level limit and also while ready or counting down;
            // CheckKey ignores left/right in those states, because the earlier branches catch them
            // first.
            if (Handicap.IsMinLevel || IsMatchOk || IsMatchingCompleted)
            {
                GrayLeftArrow.Draw();
            }
            else
            {
                LeftArrow.Draw();
            }

            if (Handicap.IsMaxLevel || IsMatchOk || IsMatchingCompleted)
            {
                GrayRightArrow.Draw();
            }
            else
            {
                RightArrow.Draw();
            }
            HandicapContentText.Draw();

            RoomIdPanel.DrawAlpha();
            RoomIdText.Draw();
            MatchRuleText.Draw();

            // The OK panel is shared by the ready wait, the team error, the countdown and the
            // disconnect message, so it is drawn ahead of the other overlays.
            if (IsMatchOk || IsTeamSettingError || IsMatchingCompleted || IsDisconnected)
            {
                Ok.Draw();
            }
            else if (RuleEdit != null)
            {
                RuleEdit.DrawWait();
            }
            else if (IsDisconnectConfirm)
            {
                MemberRemove.Draw();
            }
            else if (IsRoomCloseConfirm)
            {
                YesNo.Draw();
            }
        }

        /// <summary>
        /// Runs in a fixed order each call: the disconnect panel, then the countdown, then the
        /// server update, then whichever modal panel is open, and only then menu keys. Each early
        /// return keeps later stages from running.
        /// </summary>
        protected override void CheckKey()
        {
            // After a disconnect only the message panel is handled; closing it ends the scene, and
            // IsLogout (already set) sends CloseScene back to the menu.
            if (IsDisconnected)
            {
                Ok.CheckKey();

                if (Ok.IsClose)
                {
                    IsSceneChanging = true;
                }
                return;
            }

            // The countdown counts calls. At 60 it shows 2, at 120 it shows 1, at 180 it shows 0
            // and plays the sound, and at 181 the scene changes; the initial 3 is set when the
            // countdown starts.
            if (IsMatchingCompleted)
            {
                MatchStartCount++;

                if (180 < MatchStartCount)
                {
                    IsSceneChanging = true;
                }

                if (MatchStartCount % 60 == 0)
                {
                    int remain = 3 - MatchStartCount / 60;
                    Ok.SetMessageText($"対戦を開始します {remain}");
                    CountDownSound.Play();
                }

                return;
            }

            // A false result from Update is treated as a lost connection.
            if (RoomMatchManager.Update())
            {
                // Only the count is compared, so a leave and a join arriving in the same update
                // change nothing and play no sound.
                if (MemberCount < RoomMatchManager.PairsData.Count)
                {
                    MemberCount = RoomMatchManager.PairsData.Count;
                    RoomEnterSound.Play();
                }
                else if (RoomMatchManager.PairsData.Count < MemberCount)
                {
                    MemberCount = RoomMatchManager.PairsData.Count;
                    FailureSound.Play();
                }

                if (0 < RoomMatchManager.PairsData.Count)
                {
                    if (IsOwner)
                    {
                        // The owner can start only when every member is ready. If the cursor rests
                        // on start while it is disabled, it moves to rule settings. Remove member
                        // is enabled whenever someone is present.
                        MenuItemMng.ValidStates[0] = RoomMatchManager.PairsData.All(data => data.Value.IsMatchOk);
                        if (!MenuItemMng.ValidStates[0] && MenuItemMng.SelectedIndex == 0)
                        {
                            MenuItemMng.SelectedIndex = 1;
                        }
                        MenuItemMng.ValidStates[2] = true;
                    }

                    // The match starts when the local player is ready and all PairsData entries
                    // are ready. On the member side PairsData also holds the owner, so the owner's
                    // own ready counts.
                    if (IsMatchOk)
                    {
                        bool matchOk = RoomMatchManager.PairsData.Values.All(data => data.IsMatchOk);
                        if (matchOk)
                        {
                            IsMatchingCompleted = true;
                            Ok.OkVisible = false;
                            Ok.SetMessageText("対戦を開始します 3");
                            ChimeSound.Play();
                        }
                    }
                }
                else
                {
                    // If the room empties while the local player waits as ready, the wait is
                    // dropped locally and the menu item is released.
                    if (MenuItemMng.SelectedIndex == 0 && IsMatchOk)
                    {
                        MenuItemMng.IsPress = false;
                        IsMatchOk = false;
                    }

                    if (IsOwner)
                    {
                        MenuItemMng.ValidStates[0] = false;
                        MenuItemMng.ValidStates[2] = false;

                        if (MenuItemMng.SelectedIndex == 0 || MenuItemMng.SelectedIndex == 2)
                        {
                            MenuItemMng.SelectedIndex = 1;
                        }
                    }
                }

                // Texts are rebuilt after every successful update so readiness, handicaps, teams
                // and rules stay current.
                SetRuleText();
                SetNameText();
            }
            else
            {
                // Logs out right away and shows the disconnect message; the panel's OK is handled
                // by the first branch on later calls.
                IsLogout = true;
                IsDisconnected = true;
                RoomMatchManager.Logout();
                Ok.OkText = "OK";
                Ok.SetMessageText("切断されました");
                FailureSound.Play();
                return;
            }

            if (IsMatchOk)
            {
                Ok.CheckKey();
                if (Ok.IsClose)
                {
                    // Cancelling the wait tells the room this player is no longer ready.
                    IsMatchOk = false;
                    MenuItemMng.IsPress = false;
                    RoomMatchManager.SendMatchOk(false);
                }
            }
            else if (RuleEdit != null)
            {
                RuleEdit.CheckKey();
                // After the editor closes, both texts are rebuilt so the new rules appear at once.
                if (RuleEdit.Closed)
                {
                    RuleEdit = null;
                    MenuItemMng.IsPress = false;
                    SetRuleText();
                    SetNameText();
                }
            }
            else if (IsTeamSettingError)
            {
                Ok.CheckKey();
                if (Ok.IsClose)
                {
                    IsTeamSettingError = false;
                    MenuItemMng.IsPress = false;
                }
            }
            else if (IsDisconnectConfirm)
            {
                MemberRemove.CheckKey();
                if (MemberRemove.IsClose)
                {
                    IsDisconnectConfirm = false;
                    MenuItemMng.IsPress = false;
                    // Only a confirmed choice removes a member. If that leaves the room empty, the
                    // owner-only items are disabled right away without waiting for the next
                    // update.
                    if (MemberRemove.IsSelected)
                    {
                        RoomMatchManager.SendDisconnection(MemberRemove.SelectedMemberId);
                        if (RoomMatchManager.PairsData.Count == 0)
                        {
                            MenuItemMng.ValidStates[0] = false;
                            MenuItemMng.ValidStates[2] = false;
                            MenuItemMng.SelectedIndex = 1;
                        }
                    }
                }
            }
            else if (IsRoomCloseConfirm)
            {
                YesNo.CheckKey();
                if (YesNo.IsClose)
                {
                    IsRoomCloseConfirm = false;
                    MenuItemMng.IsPress = false;

                    // Disbanding logs out and ends the scene; CloseScene then goes back to the
                    // menu.
                    if (YesNo.IsYes)
                    {
                        IsLogout = true;
                        IsSceneChanging = YesNo.IsYes;
                        RoomMatchManager.Logout();
                    }
                }

            }
            else if (KeyManager.OK.IsNewPress)
            {
                MenuItemMng.IsPress = true;
                SelectItemSound.Play();

                // Index 0 is ready/start for both roles; for the owner it also signals ready
                // rather than starting directly.
                if (SelectedIndex == 0)
                {
                    if (IsOwner && RoomMatchManager.IsTeamMatch)
                    {
                        // In a team match the owner may not start if every member shares the
                        // owner's team; the error panel then blocks input until closed.
                        bool isIdenticalTeam = RoomMatchManager.PairsData.All(pair => pair.Value.Team == RoomMatchManager.Team);
                        if (isIdenticalTeam)
                        {
                            IsTeamSettingError = true;
                            Ok.OkText = "OK";
                            Ok.SetMessageText("チームカラーの設定が正しくありません。\n別のチームのプレイヤーを1人以上設定してください。");
                            return;
                        }
                    }

                    IsMatchOk = true;
                    Ok.OkText = "キャンセル";
                    Ok.SetMessageText("対戦の開始を待っています...");
                    RoomMatchManager.SendMatchOk(true);
                }
                else if (IsOwner && SelectedIndex == 1)
                {
                    // Index 1 opens the rule editor only for the owner; for a member index 1
                    // reaches the final else and leaves.
                    RuleEdit = new RoomMatchRuleEdit();
                }
                else if (IsOwner && SelectedIndex == 2)
                {
                    IsDisconnectConfirm = true;
                    MemberRemove.SetMembers(RoomMatchManager.PairsData.Values.ToArray());
                }
                else if (IsOwner && 0 < RoomMatchManager.PairsData.Count)
                {
                    IsRoomCloseConfirm = true;
                    YesNo.SetMessageText("部屋を解散しますか？");
                }
                else
                {
                    IsLogout = true;
                    IsSceneChanging = true;
                    RoomMatchManager.Logout();
                }
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                MenuItemMng.MoveSelectDown();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                MenuItemMng.MoveSelectUp();
                CursorMoveSound.Play();
            }
            else
            {
                // Left and right use the fast repeat and stop at the level limits; every change is
                // sent to the room and the texts are refreshed.
                if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress && !Handicap.IsMinLevel)
                {
                    --Handicap.Level;
                    RoomMatchManager.SendHandicapLevel(Handicap.Level);
                    SetHandicap();
                    SubSelectSound.Play();
                }

                if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress && !Handicap.IsMaxLevel)
                {
                    ++Handicap.Level;
                    RoomMatchManager.SendHandicapLevel(Handicap.Level);
                    SetHandicap();
                    SubSelectSound.Play();
                }

                // Cancel moves the cursor to the last item (disband or leave) and then acts the
                // same way the OK key does on that item.
                if (KeyManager.Cancel.IsNewPress)
                {
                    MenuItemMng.SelectedIndex = MenuItemMng.MenuItemTexts.Length - 1;
                    MenuItemMng.IsPress = true;

                    if (IsOwner && 0 < RoomMatchManager.PairsData.Count)
                    {
                        IsRoomCloseConfirm = true;
                        YesNo.SetMessageText("部屋を解散しますか？");
                    }
                    else
                    {
                        IsLogout = true;
                        IsSceneChanging = true;
                        RoomMatchManager.Logout();
                    }

                    SelectItemSound.Play();
                }
            }
        }

        /// <summary>
        /// A logout returns to the online menu with 1 for the owner or 2 for a member. Otherwise
        /// the game setup is built: the local entry carries the room's rule settings and this
        /// scene's Handicap object, and each paired entry carries its name, id, team and a handicap
        /// rebuilt from its level. The menu music stops before the game scene starts.
        /// </summary>
        public override void CloseScene()
        {
            if (IsLogout)
            {
                NextScene = new OnlineMatchMenuScene(IsOwner ? 1 : 2);
                return;
            }

            var init = new BattleInitializeData()
            {
                Id = RoomMatchManager.Id,
                Rule = RoomMatchManager.Rule,
                Line = RoomMatchManager.Line,
                Mode = RoomMatchManager.Mode,
                ExSkill = RoomMatchManager.ExSkill,
                IsTeamMatch = RoomMatchManager.IsTeamMatch,
                Team = RoomMatchManager.Team,
                Handicap = Handicap
            };

            var inits = new List<BattleInitializeData>();

            foreach (var room in RoomMatchManager.PairsData.Values)
            {
                var match = new BattleInitializeData()
                {
                    Name = room.Name,
                    Id = room.Id,
                    Team = room.Team,
                    Handicap = new HandicapSettings(room.HandicapLevel)
                };
                inits.Add(match);
            }

            NextScene = new OnlineMatchGameScene(RoomMatchManager.Connector, init, inits.ToArray());
            MenuBackgroundMusic.Stop();
        }
    }
}
