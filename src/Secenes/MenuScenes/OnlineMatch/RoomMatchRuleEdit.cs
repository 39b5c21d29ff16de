/*
 * Provides the overlay where a room match's rules and team colours are edited, and writes the
 * result back to RoomMatchManager when the player cancels out. It has two pages that share one set
 * of row texts and arrows: the five rule parameters in ParamArray and, while IsTeamSetting is on,
 * one team-colour entry per player in TeamArray. SelectedIndex names the focused row, with -1
 * meaning the team-setting button below the rows. DrawWait and CheckKey are the public entry
 * points; CheckKey moves the cursor or changes values, SetSelectedItem and SetRule refresh the
 * highlight, value text and description, SetSettingPage lays out all rows again when the page
 * flips, and Closed turns true once the rules are sent.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.Prameters;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.Properties;

namespace Kowaris_ex.Secenes.MenuScenes.OnlineMatch
{
    internal class RoomMatchRuleEdit
    {
        /// <summary>
        /// The page in use; every index-based method reads through this, so SelectedIndex has to be
        /// valid for whichever array it returns.
        /// </summary>
        private Param[] SelectedParamArray => this.IsTeamSetting ? this.TeamArray : this.ParamArray;

        /// <summary>
        /// Rule.ValueInt of 1 is what makes the Line row active: SetRule and the cursor movement in
        /// CheckKey both test for that value.
        /// </summary>
        public ParamInt Rule { get; private set; } = new ParamInt("対戦ルール", 0, 0, 1);
        public ParamInt Line { get; private set; } = new ParamInt("目標ライン数", 50, 50, 1000, 50);
        private readonly ParamInt Mode = new ParamInt("対戦モード", 0, 0, 2);
        private readonly ParamBool ExSkill = new ParamBool("EXスキル", true);
        private readonly ParamBool TeamMatch = new ParamBool("チーム戦", false);

        private readonly Param[] ParamArray;
        private readonly Param[] TeamArray;
        /// <summary>
        /// Maps each player id to that player's colour parameter, the very objects also held in
        /// TeamArray, so edits made on the team page are found here when the values are written
        /// back on cancel.
        /// </summary>
        private readonly Dictionary<string, ParamInt> TeamColors = new Dictionary<string, ParamInt>();

        private readonly DxImage TeamSettingButton = DxResources.MenuItemImage.Clone();
        private readonly DxImage SelectedTeamSettingButton = DxResources.SelectMenuItemImage.Clone();
        private readonly DxRectangle GrayOutButton = new DxRectangle();
        private readonly DxString TeamSettingText = new DxString("チーム設定", DxStringSize.Default);


        /// <summary>
        /// Selects the page; it is toggled only by OK on the button, which also relabels the button
        /// with the name of the other page.
        /// </summary>
        private bool IsTeamSetting;

        private readonly DxRectangle BackRect = new DxRectangle();
        private readonly MessagePanel Panel = new MessagePanel();
        private readonly DxRectangle SettingSelectRect = new DxRectangle();
        /// <summary>
        /// One gray arrow pair per row, positioned by SetSettingPage; the coloured LeftArrow and
        /// RightArrow are single images moved onto the focused row.
        /// </summary>
        private readonly DxImage[] GrayLeftArrows;
        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxImage[] GrayRightArrows;
        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
        private readonly DxString[] SettingItemTexts;
        private readonly DxString[] SettingValueTexts;

        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
        /// <summary>
        /// Rotation angle of the select icon, advanced in DrawWait.
        /// </summary>
        private int RotateNum = 0;
        /// <summary>
        /// Row index on the current page, or -1 for the team-setting button.
        /// </summary>
        private int SelectedIndex = 0;
        public bool Closed { get; private set; }

        public RoomMatchRuleEdit()
        {
            // A white sheet over the whole window, drawn with alpha 229, sits behind the overlay;
            // the message panel is pinned to the bottom edge.
            this.BackRect.Size = Program.WindowSize;
            this.BackRect.RectangleColor = DxColor.White;
            this.BackRect.Alpha = 229;
            this.Panel.Panel.Location = new Point(0, Program.WindowSize.Height - this.Panel.Panel.Height);

            int settingRectHeight = 48;
            this.SettingSelectRect.Alpha = 191;
            this.SettingSelectRect.Size = new Size(Program.WindowSize.Width, settingRectHeight);
            this.SettingSelectRect.RectangleColor = DxColor.SelectedColor;

            // Starting values are read from RoomMatchManager, so opening the editor again shows
            // the rules that were last stored there.
            this.Rule.Description = "対戦ルールを設定します。";
            this.Rule.ValueInt = (int)RoomMatchManager.Rule;
            this.Line.Description = "ラインレースの目標ライン数を設定します。";
            this.Line.ValueInt = RoomMatchManager.Line;
            this.Mode.Description = "対戦モードを設定します。";
            this.Mode.ValueInt = (int)RoomMatchManager.Mode;
            this.ExSkill.Description = "対戦中に特殊なスキルを発動するかどうかを設定します。\n" +
                "EXスキルはおじゃまブロックを相殺していくと発動します。";
            this.ExSkill.ValueBool = RoomMatchManager.ExSkill;
            this.TeamMatch.Description = "チーム戦にするかどうかを設定します。";
            this.TeamMatch.ValueBool = RoomMatchManager.IsTeamMatch;

            this.ParamArray = new Param[] { this.Rule, this.Line, this.Mode, this.ExSkill, this.TeamMatch };

            // Own entry comes first, labelled with the saved player name and keyed by
            // RoomMatchManager.Id, followed by each PairsData entry in enumeration order;
            // Dictionary.Add throws if an id repeats, for example if own Id were also a PairsData
            // key.
            List<Param> list = new List<Param>();
            var param = new ParamInt(Settings.Default.PlayerName, (int)RoomMatchManager.Team, 0, 2)
            {
                Description = "チームカラーを設定します。",
                ValueInt = (int)RoomMatchManager.Team
            };
            this.TeamColors.Add(RoomMatchManager.Id, param);
            list.Add(param);

            foreach (var pair in RoomMatchManager.PairsData)
            {
                param = new ParamInt(pair.Value.Name, (int)pair.Value.Team, 0, 2)
                {
                    Description = "チームカラーを設定します。",
                    ValueInt = (int)pair.Value.Team
                };
                this.TeamColors.Add(pair.Key, param);
                list.Add(param);
            }
            this.TeamArray = list.ToArray();

            // The arrays are sized by ParamArray and must exist before SetSettingPage fills them;
            // the team page reuses the same slots by index.
            this.SettingItemTexts = new DxString[this.ParamArray.Length];
            this.SettingValueTexts = new DxString[this.ParamArray.Length];
            this.GrayLeftArrows = new DxImage[this.ParamArray.Length];
            this.GrayRightArrows = new DxImage[this.ParamArray.Length];
            for (int i = 0; i < this.ParamArray.Length; i++)
            {
                this.SettingItemTexts[i] = new DxString(DxStringSize.Default);
                this.SettingValueTexts[i] = new DxString(DxStringSize.Default);
                this.GrayLeftArrows[i] = this.GrayLeftArrow.Clone();
                this.GrayRightArrows[i] = this.GrayRightArrow.Clone();
            }

            // Has to run before the button layout below, because the button's top is taken from
            // the bottom of the last row's text area; five 48-pixel rows end at Y 240, so the
            // button area runs from 240 down to the top of the message panel.
            this.SetSettingPage();

            int y = this.SettingItemTexts[this.SettingItemTexts.Length - 1].DrawingArea.Bottom;
            Rectangle rect = new Rectangle(0, y, Program.WindowSize.Width, this.Panel.Panel.Y - y);
            this.TeamSettingButton.DrawingArea = rect;
            this.TeamSettingButton.SetMiddleCenter();
            this.TeamSettingText.DrawingArea = rect;
            this.TeamSettingText.SetMiddleCenter();
            // The selected image shares the normal button's top-left corner and the gray rectangle
            // also its size, so the three button states are drawn in the same place.
            this.SelectedTeamSettingButton.Location = this.TeamSettingButton.Location;
            this.GrayOutButton.Location = this.TeamSettingButton.Location;
            this.GrayOutButton.Size = this.TeamSettingButton.Size;
            this.GrayOutButton.RectangleColor = DxColor.LightGray;

            // Focus starts on row 0, so this places the highlight there and fills the description
            // panel.
            this.SetSelectedItem();
        }

        /// <summary>
        /// Lays out every row of the current page as 48-pixel bands from the top, with the name in
        /// the left half and the value in the right half; with an 800-pixel-wide window, row 2
        /// spans Y 96 to 144, name X 0 to 400, value X 400 to 800. The gray arrows sit 30 pixels
        /// inside each end of the value area.
        /// </summary>
        private void SetSettingPage()
        {
            int y = 0;
            int settingRectHeight = 48;
            var paramArray = this.SelectedParamArray;
            for (int i = 0; i < paramArray.Length; i++)
            {
                var itemRect = new Rectangle(0, settingRectHeight * i + y, Program.WindowSize.Width / 2, settingRectHeight);
                var valueRect = new Rectangle(itemRect.Width, itemRect.Y, itemRect.Width, settingRectHeight);
                string value;
                var itemDxColor = DxColor.Black;
                var valueDxColor = DxColor.Black;
                // On the team page the value is the colour's name, drawn in that same colour.
                if (this.IsTeamSetting)
                {
                    var teamColor = (TeamColor)this.TeamArray[i].Value;
                    value = TeamColorUtility.GetTeamColorString(teamColor);
                    valueDxColor = TeamColorUtility.GetTeamDxColor(teamColor);
                }
                else
                {
                    switch (i)
                    {
                        case 0:
                            value = CpuMatchRuleSettings.GetRuleName((MatchRule)this.Rule.ValueInt);
                            break;
                        // The Line row's name and value are drawn gray unless the rule is
                        // LineRace.
                        case 1:
                            itemDxColor = (MatchRule)this.Rule.ValueInt == MatchRule.LineRace ? DxColor.Black : DxColor.Gray;
                            valueDxColor = itemDxColor;
                            value = this.ParamArray[i].ValueToString;
                            break;
                        case 2:
                            value = CpuMatchRuleSettings.GetModeName((MatchMode)this.Mode.ValueInt);
                            break;
                        default:
                            value = this.ParamArray[i].ValueToString;
                            break;
                    }
                }
                var itemText = this.SettingItemTexts[i];
                itemText.DrawingString = paramArray[i].Name;
                itemText.DrawingArea = itemRect;
                itemText.StringColor = itemDxColor;
                itemText.SetMiddleCenter();

                var valueText = this.SettingValueTexts[i];
                valueText.DrawingString = value;
                valueText.DrawingArea = valueRect;
                valueText.StringColor = valueDxColor;
                valueText.SetMiddleCenter();

                this.GrayLeftArrows[i].DrawingArea = valueRect;
                this.GrayLeftArrows[i].SetMiddle(valueRect.X + 30);
                this.GrayRightArrows[i].DrawingArea = valueRect;
                this.GrayRightArrows[i].SetMiddle(valueRect.Right - this.GrayRightArrow.Width - 30);
            }
        }

        /// <summary>
        /// Moves the highlight bar, the rotating icon and the coloured arrows to the focused row,
        /// then SetRule refreshes the value text and description. For -1 only the icon moves onto
        /// the button, DrawWait stops drawing the bar, and the panel text depends on the current
        /// page.
        /// </summary>
        private void SetSelectedItem()
        {
            if (this.SelectedIndex != -1)
            {
                this.SettingSelectRect.Location = new Point(0, this.SettingItemTexts[this.SelectedIndex].DrawingArea.Y);
                this.SelectIconImage.DrawingArea = this.SettingItemTexts[this.SelectedIndex].DrawingArea;
                this.SelectIconImage.SetMiddle(15);

                this.LeftArrow.Location = this.GrayLeftArrows[this.SelectedIndex].Location;
                this.RightArrow.Location = this.GrayRightArrows[this.SelectedIndex].Location;

                this.SetRule();
            }
            else
            {
                this.SelectIconImage.DrawingArea = this.TeamSettingButton.DrawingArea;
                this.SelectIconImage.SetMiddle(this.TeamSettingButton.X + 15);
                this.Panel.SetMessageText(this.IsTeamSetting ? "チームカラーを設定します。" : "対戦ルールを設定します。");
            }
        }

        /// <summary>
        /// At a limit it returns before SetRule and the sound, so holding a direction against the
        /// bound does nothing audible.
        /// </summary>
        private void ChangeSetting(bool isIncrement)
        {
            var param = this.SelectedParamArray[this.SelectedIndex];
            if (isIncrement)
            {
                if (param.IsMaxValue) return;
                param.Increment();
            }
            else
            {
                if (param.IsMinValue) return;
                param.Decrement();
            }

            this.SetRule();
            this.SubSelectSound.Play();
        }

        /// <summary>
        /// Rewrites only the focused row's value text and the description panel. Case 0 also
        /// recolours row 1, because changing the rule switches the Line row between active (value
        /// 1) and gray.
        /// </summary>
        private void SetRule()
        {
            var dxString = this.SettingValueTexts[this.SelectedIndex];

            string descriptionText;
            if (this.IsTeamSetting)
            {
                var teamColor = (TeamColor)this.TeamArray[this.SelectedIndex].Value;
                dxString.DrawingString = TeamColorUtility.GetTeamColorString(teamColor);
                dxString.StringColor = TeamColorUtility.GetTeamDxColor(teamColor);
                descriptionText = this.TeamArray[this.SelectedIndex].Description;
            }
            else
            {
                descriptionText = this.ParamArray[this.SelectedIndex].Description;
                string valueText;
                switch (this.SelectedIndex)
                {
                    case 0:
                        var matchRule = (MatchRule)this.Rule.ValueInt;
                        valueText = CpuMatchRuleSettings.GetRuleName(matchRule);
                        descriptionText += "\n" + CpuMatchRuleSettings.GetRuleDescription(matchRule);
                        var color = this.Rule.ValueInt == 1 ? DxColor.Black : DxColor.Gray;
                        this.SettingItemTexts[1].StringColor = color;
                        this.SettingValueTexts[1].StringColor = color;
                        break;
                    case 2:
                        var matchMode = (MatchMode)this.Mode.Value;
                        valueText = CpuMatchRuleSettings.GetModeName(matchMode);
                        descriptionText += "\n" + CpuMatchRuleSettings.GetModeDescription(matchMode);
                        break;

                    default:
                        valueText = this.ParamArray[this.SelectedIndex].ValueToString;
                        break;
                }
                dxString.DrawingString = valueText;
            }

            // Re-centred because the new text may have a different width.
            dxString.SetMiddleCenter();
            this.Panel.SetMessageText(descriptionText);
        }

        /// <summary>
        /// Draws the backdrop, the highlight bar, every row with its gray arrows, then the coloured
        /// arrows over the gray ones only where the focused value can still move in that direction.
        /// </summary>
        public void DrawWait()
        {
            this.BackRect.DrawAlpha();

            if (this.SelectedIndex != -1)
            {
                this.SettingSelectRect.DrawAlpha();
            }

            var paramArray = this.SelectedParamArray;
            for (int i = 0; i < paramArray.Length; i++)
            {
                this.GrayLeftArrows[i].Draw();
                this.GrayRightArrows[i].Draw();
                this.SettingItemTexts[i].Draw();
                this.SettingValueTexts[i].Draw();
            }
            if (this.SelectedIndex != -1)
            {
                var param = paramArray[this.SelectedIndex];
                if (!param.IsMinValue) this.LeftArrow.Draw();
                if (!param.IsMaxValue) this.RightArrow.Draw();

                // With a row focused, the button is drawn normally when team match is on and
                // grayed out when it is off; when the button itself is focused the selected image
                // is drawn regardless of the team setting, and the label colour is matched to each
                // case.
                if (this.TeamMatch.ValueBool)
                {
                    this.TeamSettingButton.Draw();
                    this.TeamSettingText.StringColor = DxColor.White;
                }
                else
                {
                    this.GrayOutButton.Draw();
                    this.TeamSettingText.StringColor = DxColor.Gray;
                }
            }
            else
            {
                this.SelectedTeamSettingButton.Draw();
                this.TeamSettingText.StringColor = DxColor.Black;
            }
            this.TeamSettingText.Draw();

            // Six degrees per call, so the icon completes a turn every 60 calls; the modulo keeps
            // the angle between 0 and 359.
            this.SelectIconImage.Rotate(this.RotateNum);
            this.RotateNum = (this.RotateNum + 6) % 360;

            this.Panel.Draw();
        }

        public void CheckKey()
        {
            if (KeyManager.OK.IsNewPress)
            {
                // OK acts only on the button, flipping the page and laying out its rows;
                // SelectedIndex stays -1, so no row index can be out of range for the new page.
                if (this.SelectedIndex == -1)
                {
                    this.IsTeamSetting = !this.IsTeamSetting;
                    this.TeamSettingText.DrawingString = this.IsTeamSetting ? "対戦ルール設定" : "チーム設定";
                    this.TeamSettingText.SetMiddleCenter();

                    this.SetSettingPage();

                    this.SelectItemSound.Play();
                }
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                // Cancel is the only way out and it commits: every edited value is copied back to
                // RoomMatchManager, then SendRule runs and Closed is raised.
                RoomMatchManager.Rule = (MatchRule)this.Rule.ValueInt;
                RoomMatchManager.Line = this.Line.ValueInt;
                RoomMatchManager.Mode = (MatchMode)this.Mode.ValueInt;
                RoomMatchManager.ExSkill = this.ExSkill.ValueBool;
                RoomMatchManager.IsTeamMatch = this.TeamMatch.ValueBool;

                // An entry found in PairsData updates that record's Team; an entry not found there
                // is applied to RoomMatchManager.Team only when its key is own Id, and any other
                // key is skipped.
                foreach (var pair in this.TeamColors)
                {
                    if (RoomMatchManager.PairsData.TryGetValue(pair.Key, out RoomInData data))
                    {
                        data.Team = (TeamColor)pair.Value.ValueInt;
                        continue;
                    }
                    if (pair.Key == RoomMatchManager.Id)
                    {
                        RoomMatchManager.Team = (TeamColor)pair.Value.ValueInt;
                    }
                }
                RoomMatchManager.SendRule();

                this.Closed = true;
                this.SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // Holding down with up released walks the rows: the last row goes to the button
                // when team match is on or wraps to row 0, the rule page skips the Line row unless
                // Rule is 1, and the button goes to row 0. With Rule 0 and team match on, the
                // order is 0, 2, 3, 4, -1, 0.
                if (this.SelectedIndex == this.SelectedParamArray.Length - 1)
                {
                    this.SelectedIndex = this.TeamMatch.ValueBool ? -1 : 0;
                }
                else if (!this.IsTeamSetting && this.SelectedIndex == 0 && this.Rule.ValueInt != 1)
                {
                    this.SelectedIndex += 2;
                }
                else if (this.SelectedIndex == -1)
                {
                    this.SelectedIndex = 0;
                }
                else
                {
                    this.SelectedIndex++;
                }
                this.SetSelectedItem();

                this.CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // Mirror of the downward walk: row 0 goes to the button or to the last row, row 2
                // jumps back to 0 on the rule page when Rule is not 1, and the button returns to
                // the last row.
                if (this.SelectedIndex == 0)
                {
                    this.SelectedIndex = this.TeamMatch.ValueBool ? -1 : this.SelectedParamArray.Length - 1;
                }
                else if (!this.IsTeamSetting && this.SelectedIndex == 2 && this.Rule.ValueInt != 1)
                {
                    this.SelectedIndex -= 2;
                }
                else if (this.SelectedIndex == -1)
                {
                    this.SelectedIndex = this.SelectedParamArray.Length - 1;
                }
                else
                {
                    this.SelectedIndex--;
                }

                this.SetSelectedItem();
                this.CursorMoveSound.Play();
            }
            else if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress && this.SelectedIndex != -1)
            {
                // Left and right use the faster repeat while held, are ignored while both
                // directions are pressed, and do nothing while the button is focused, which also
                // keeps -1 from being used as an index.
                this.ChangeSetting(false);
            }
            else if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress && this.SelectedIndex != -1)
            {
                this.ChangeSetting(true);
            }
        }
    }
}
