/*
 * Runs the game's background: one shared instance holds a built-in fallback image, an optional
 * chosen default image, and a list of user images read from the game background folder. Each user
 * image is scaled to cover the window and centred when it is loaded. The chooser and delete
 * methods keep the list, SelectedIndex and the files on disk in step. Draw is called once per
 * frame: it paints a black rectangle, then the chosen default image, the user images (cross-fading
 * at a set interval), or the built-in image, in that order of preference.
 */
using DxLibDLL;
using Kowaris_ex.DxUtility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Kowaris_ex.Game
{
    class BackgroundImage
    {
        /// <summary>
        /// The constructor is private, so this instance is the only one; the user images are loaded
        /// the first time it is accessed.
        /// </summary>
        public static BackgroundImage BackImage { get; private set; } = new BackgroundImage();

        /// <summary>
        /// Instance field initializers run before the constructor body, so this image exists before
        /// LoadImages runs.
        /// </summary>
        public DxImage DefaultImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "GameBack.png");

        /// <summary>
        /// When not null, this image takes priority over all user images in Draw.
        /// </summary>
        public DxImage SelectedDefaultImage { get; set; } = null;

        public bool HasUserImage
        {
            get
            {
                return 0 < Images.Count;
            }
        }

        public List<DxImage> Images { get; private set; } = new List<DxImage>();
        public int ImageCount
        {
            get
            {
                return Images.Count;
            }
        }
        /// <summary>
        /// Zero or a negative value turns off automatic switching in Draw, and so does having fewer
        /// than two images.
        /// </summary>
        public int SwitchingSeconds { get; set; } // 切り替え間隔。

        public int SelectedIndex { get; set; } = default;
        /// <summary>
        /// Returns "-" when there are no user images. The setter matches file names
        /// case-insensitively and does nothing if no image matches, so SelectedIndex keeps its old
        /// value.
        /// </summary>
        public string SelectedImage
        {
            get
            {
                if (0 < Images.Count)
                {
                    return Images[SelectedIndex].FileName;
                }
                else
                {
                    return "-";
                }
            }
            set
            {
                int index = Images.FindIndex((DxImage image) =>
                {
                    return image.FileName.Equals(value, StringComparison.OrdinalIgnoreCase);
                });
                if (index != -1)
                {
                    SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// This black rectangle fills the window; it is drawn under every background and blended in
        /// during a fade.
        /// </summary>
        readonly DxRectangle BackRect = new DxRectangle();

        readonly Stopwatch SwitchingStopwatch = new Stopwatch();

        /// <summary>
        /// IsFade is true while a cross-fade to the next image is running. Alpha is the blend value
        /// for that fade, from 0 to 255.
        /// </summary>
        bool IsFade = default;
        int Alpha = default;

        BackgroundImage()
        {
            this.BackRect.RectangleColor = DxColor.Black;
            this.BackRect.Width = Program.WindowSize.Width;
            this.BackRect.Height = Program.WindowSize.Height;
            this.LoadImages();
        }

        /// <summary>
        /// Creates an image for every file in the default folder, whatever its extension. Returns
        /// an empty array if the folder is missing or a listed file-system error occurs, and shows
        /// that error in a message box.
        /// </summary>
        public DxImage[] GetDefaultImages()
        {
            try
            {
                if (!Directory.Exists(PublicFolders.DefaultGameBackFolder))
                {
                    return new DxImage[0];
                }
                else
                {
                    string[] files = Directory.GetFiles(PublicFolders.DefaultGameBackFolder);
                    DxImage[] dxImages = new DxImage[files.Length];
                    for (int i = 0; i < files.Length; i++)
                    {
                        dxImages[i] = new DxImage(files[i]);
                    }
                    return dxImages;
                }
            }
            catch (Exception ex) when (ex is IOException ||
                                  ex is UnauthorizedAccessException ||
                                  ex is PathTooLongException ||
                                  ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return new DxImage[0];
            }
        }

        /// <summary>
        /// The name is given without an extension and ".png" is added. The previous image is
        /// released first. If the file does not exist the property becomes null, so Draw falls back
        /// to the user images or the built-in image.
        /// </summary>
        public void SetDefaultImage(string fileName)
        {
            string file = Path.Combine(PublicFolders.DefaultGameBackFolder, fileName + ".png");
            SelectedDefaultImage?.Release();
            SelectedDefaultImage = File.Exists(file) ? new DxImage(file) : null;
        }

        /// <summary>
        /// Creates the user folder if it is missing, then loads each file in it. Files that fail to
        /// load are skipped by LoadImage.
        /// </summary>
        void LoadImages()
        {
            try
            {
                if (!Directory.Exists(PublicFolders.GameBackFolder))
                {
                    Directory.CreateDirectory(PublicFolders.GameBackFolder);
                }
                foreach (string file in Directory.GetFiles(PublicFolders.GameBackFolder))
                {
                    LoadImage(file);
                }
            }
            catch (Exception ex) when (ex is IOException ||
                                  ex is UnauthorizedAccessException ||
                                  ex is PathTooLongException ||
                                  ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Runs whether loading succeeded or failed.
                Program.ForcedFrameSkip = true;
            }
        }

        /// <summary>
        /// Returns false and adds nothing when the image did not load (Enabled is false). Otherwise
        /// it sizes the image to cover the window and appends it to Images.
        /// </summary>
        public bool LoadImage(string filePath)
        {
            DxImage img = new DxImage(filePath);
            if (!img.Enabled)
            {
                return false;
            }
            SizeF dispRatio = Program.WindowSize;
            SizeF picClntRatio = new SizeF(img.Width, img.Height);
            // Compares height/width ratios. Example: a window of 800x600 (0.75) and an image of
            // 1000x1000 (1.0). The image is relatively taller, so its width becomes 800 and its
            // height 1000*(800/1000)=800. It is placed at y=(600-800)/2=-100, so the top and
            // bottom are cropped equally.
            if (dispRatio.Height / dispRatio.Width < picClntRatio.Height / picClntRatio.Width)
            {
                img.Width = Program.WindowSize.Width;
                // img.Width is divided by a float, so the scale factor is not truncated to an
                // integer.
                img.Height = (int)(picClntRatio.Height * (img.Width / picClntRatio.Width));
                img.Location = new System.Drawing.Point(0, (Program.WindowSize.Height - img.Height) / 2);
            }
            else
            {
                // Example: an image of 2000x1000 (0.5) in an 800x600 window. Its height becomes
                // 600 and its width 2000*0.6=1200. It is placed at x=(800-1200)/2=-200, so the
                // sides are cropped.
                img.Height = Program.WindowSize.Height;
                img.Width = (int)(picClntRatio.Width * (img.Height / picClntRatio.Height));
                img.Location = new System.Drawing.Point((Program.WindowSize.Width - img.Width) / 2, 0);
            }
            Images.Add(img);
            return true;
        }

        // 現在選択中の画像を削除。
        public void DeleteImageFile()
        {
            // Requires at least one image and a valid SelectedIndex; an empty list makes this
            // indexer throw.
            DxImage img = Images[SelectedIndex];
            img.Release();

            try
            {
                if (File.Exists(img.FilePath))
                {
                    File.Delete(img.FilePath);
                }
            }
            catch (Exception ex) when (ex is IOException ||
                                  ex is UnauthorizedAccessException ||
                                  ex is PathTooLongException ||
                                  ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // The entry is removed even when the file deletion failed.
            Images.RemoveAt(SelectedIndex);
            // Keeps the index in range after removing the last entry. Example: with 3 images and
            // index 2, the count drops to 2, so the index becomes 1. With only one image, the
            // index stays 0 and the list is empty.
            if (SelectedIndex != 0 && SelectedIndex == Images.Count)
            {
                SelectedIndex -= 1;
            }
        }

        // 選択中の画像を削除。
        public void DeleteSelectedImageFiles()
        {
            // Builds a new list of the unselected images; selected ones are released and their
            // files deleted.
            List<DxImage> list = new List<DxImage>();
            foreach (DxImage img in Images)
            {
                if (!img.IsSelected)
                {
                    list.Add(img);
                    continue;
                }
                img.Release();

                try
                {
                    if (File.Exists(img.FilePath))
                    {
                        File.Delete(img.FilePath);
                    }
                }
                catch (Exception ex) when (ex is IOException ||
                                      ex is UnauthorizedAccessException ||
                                      ex is PathTooLongException ||
                                      ex is NotSupportedException)
                {
                    MessageBox.Show(ex.Message, Application.ProductName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            Images.Clear();
            Images.AddRange(list);

            // The index goes back to the start because the old position may no longer exist.
            SelectedIndex = 0;
        }

        // すべての画像を削除。
        public void DeleteAllImageFiles()
        {
            // Every image is released and its file deleted. A failed delete only shows a message
            // and does not stop the loop.
            foreach (DxImage img in Images)
            {
                img.Release();

                try
                {
                    if (File.Exists(img.FilePath))
                    {
                        File.Delete(img.FilePath);
                    }
                }
                catch (Exception ex) when (ex is IOException ||
                                      ex is UnauthorizedAccessException ||
                                      ex is PathTooLongException ||
                                      ex is NotSupportedException)
                {
                    MessageBox.Show(ex.Message, Application.ProductName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            Images.Clear();

            SelectedIndex = 0;
        }

        // 画像を開く。
        public bool OpenImageFile()
        {
            bool result = false;

            // Each chosen file is copied into the user folder and loaded. A failure on one file
            // shows a message and moves on to the next.
            using (OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "イメージファイル|*.bmp;*.png;*.jpg;*.jpeg;*.jpe",
                Multiselect = true
            })
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    foreach (string filePath in ofd.FileNames)
                    {
                        try
                        {
                            string fileName = Path.GetFileName(filePath);
                            string directory = Path.Combine(Directory.GetCurrentDirectory(), PublicFolders.GameBackFolder);
                            string newPath = Path.Combine(directory, fileName);

                            // Avoids overwriting an existing copy. For "sky.png" the candidates
                            // are "sky(2).png", "sky(3).png" and so on, because i is incremented
                            // before its first use.
                            int i = 1;
                            string name = Path.GetFileNameWithoutExtension(filePath);
                            string extension = Path.GetExtension(filePath);
                            while (File.Exists(newPath))
                            {
                                i++;
                                string newName = $"{name}({i}){extension}";
                                newPath = Path.Combine(directory, newName);
                            }

                            // The name chosen above does not exist yet, so the overwrite flag has
                            // no effect unless the file appears in between.
                            File.Copy(filePath, newPath, true);
                            if (LoadImage(newPath))
                            {
                                result = true;
                            }
                        }
                        catch (Exception ex) when (ex is IOException ||
                                              ex is UnauthorizedAccessException ||
                                              ex is PathTooLongException ||
                                              ex is NotSupportedException)
                        {
                            MessageBox.Show(ex.Message, Application.ProductName,
                                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
            }
            // True if at least one copied file loaded.
            return result;
        }

        /// <summary>
        /// Names are returned in the current list order.
        /// </summary>
        public string[] GetFileNames()
        {
            List<string> files = new List<string>();
            Images.ForEach(file => files.Add(file.FileName));
            return files.ToArray();
        }

        // 日付順に並び替え
        public void SortImages()
        {
            // Sorts by CreateTime, oldest first. SelectedIndex is not changed, so it then points
            // to whichever image lands at that position.
            this.Images = new List<DxImage>(
            from img in Images
            orderby img.CreateTime
            select img);
        }

        public void Init()
        {
            // A fresh Guid for each image as the sort key shuffles the list.
            Images = new List<DxImage>(
             from img in Images
             orderby Guid.NewGuid()
             select img);
            // Moves to the next position and wraps to 0. With an empty list the index becomes 1
            // and is then reset to 0.
            SelectedIndex++;
            if (ImageCount <= SelectedIndex)
            {
                SelectedIndex = 0;
            }
            IsFade = false;
            Alpha = 0;
            // Clears any fade in progress and starts the switching interval from now.
            SwitchingStopwatch.Restart();
        }

        public void Draw()
        {
            BackRect.Draw();
            if (SelectedDefaultImage != null)
            {
                // デフォルトの画像
                SelectedDefaultImage.Draw();
            }
            else if (HasUserImage)
            {
                // ユーザー選択画像
                // 切り替え間隔を設けていて、かつ画像が2枚以上ならば
                if (0 < SwitchingSeconds && 1 < Images.Count)
                {
                    // The current image is always drawn first; during a fade the next image is
                    // blended over it.
                    Images[SelectedIndex].DrawExtend();
                    if (IsFade)
                    {
                        int nextIndex = (SelectedIndex + 1) % Images.Count;
                        // Black and the next image are blended at the same alpha over the current
                        // image; blending is then turned back off so later drawing is opaque.
                        DX.SetDrawBlendMode(DX.DX_BLENDMODE_ALPHA, Alpha);
                        BackRect.Draw();
                        Images[nextIndex].DrawExtend();
                        DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
                        // The alpha rises by 5 each frame: 0, 5, …, 255 are drawn, which is 52
                        // frames, and then 260 ends the fade and makes the next image current.
                        Alpha += 5;
                        if (255 < Alpha)
                        {
                            Alpha = 0;
                            IsFade = false;
                            SelectedIndex = nextIndex;
                        }
                    }
                    else
                    {
                        // The stopwatch restarts when the fade begins, so the interval is counted
                        // from the start of each fade and includes the fade time.
                        if (SwitchingSeconds <= SwitchingStopwatch.Elapsed.TotalSeconds)
                        {
                            SwitchingStopwatch.Restart();
                            IsFade = true;
                        }
                    }
                }
                else
                {
                    Images[SelectedIndex].DrawExtend();
                }
            }
            else
            {
                // デフォルト画像
                DefaultImage.Draw();
            }
        }
    }
}
