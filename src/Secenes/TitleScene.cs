using System;
using System.Drawing;
using System.IO;
using System.Security;
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes;

namespace Kowaris_ex.Secenes {
	/// <summary>
	///     タイトル画面用シーン
	/// </summary>
	internal class TitleScene : BaseScene {
		/// <summary>
		///     開始演出処理をスキップするかどうかを示す値
		/// </summary>
		private bool IsStartUpSkip;
		/// <summary>
		///     シーンが切り替わったかを表す値を取得します。
		/// </summary>
		private bool IsSceneChanging;
		/// <summary>
		///     初期化演出用のシーン進捗度
		/// </summary>
		private int SceneNum;
		/// <summary>
		///     スライド用カウンパー
		/// </summary>
		private int SlideCount;
		/// <summary>
		///     スライド用数値
		/// </summary>
		private float SlideNumF;

		#region 演出用時間 終了フレーム数

		/// <summary>
		///     自動スキップまでの最大フレーム数
		/// </summary>
		private const long MaxFrameCount = 600L;
		/// <summary>
		///     経過フレーム数
		/// </summary>
		private long FrameCount;
		/// <summary>
		///     ミノ画像のDXハンドル
		/// </summary>
		private readonly int MinoImageHandle;
		/// <summary>
		///     ミノ画像ののアルファ値
		/// </summary>
		private int MinoAlpha;
		/// <summary>
		///     ミノ画像の回転角度
		/// </summary>
		private double RotateNum;

		#endregion

		#region 背景まわりのフィールド

		/// <summary>
		///     背景画像
		/// </summary>
		private readonly DxImage BackImage =
			DxResources.TitleBackImage.Clone();
		/// <summary>
		///     黒背景画像
		/// </summary>
		private readonly DxImage BaseImage =
			DxResources.TitleBaseImage.Clone();
		/// <summary>
		///     左背景画像
		/// </summary>
		private readonly DxImage LeftImage =
			DxResources.LeftBaseImage.Clone();
		/// <summary>
		///     右背景画像
		/// </summary>
		private readonly DxImage RightImage =
			DxResources.RightBaseImage.Clone();
		/// <summary>
		///     切断線画像
		/// </summary>
		private readonly DxImage CutLineImage =
			DxResources.CutLineImage.Clone();
		/// <summary>
		///     「壊リス」画像
		/// </summary>
		private readonly DxImage KowarisImage =
			DxResources.KowarisImage.Clone();
		/// <summary>
		///     白「Ex」画像
		/// </summary>
		private readonly DxImage WhiteExImage =
			DxResources.WhiteExImage.Clone();
		/// <summary>
		///     黒「Ex」画像
		/// </summary>
		private readonly DxImage BlackExImage =
			DxResources.BlackExImage.Clone();

		#endregion

		#region 効果音のフィールド

		/// <summary>
		///     切断音
		/// </summary>
		private readonly DxSound CutSound =
			DxResources.GameStartSound.Clone();
		/// <summary>
		///     ブロック崩壊音
		/// </summary>
		private readonly DxSound CrushSound =
			DxResources.FallBlockSound.Clone();
		/// <summary>
		///     チャイム音
		/// </summary>
		private readonly DxSound ChimeSound =
			DxResources.ChimeSound.Clone();

		#endregion

		/// <summary>
		///     点滅文字の明暗を表す値
		/// </summary>
		private bool IsBrightUp = true;
		/// <summary>
		///     開始演出処理中であるかを表す値
		/// </summary>
		private bool IsStartUp = true;
		/// <summary>
		///     「Press Any Key」文字列
		/// </summary>
		private readonly DxString TitleMessage = new DxString("Press Any Key");
		/// <summary>
		///     任意のキーを押した際の効果音
		/// </summary>
		private readonly DxSound AnyKeySound =
			DxResources.SelectItemSound.Clone();
		/// <summary>
		///     バージョン情報を格納するオブジェクト
		/// </summary>
		private readonly DxString VersionText = new DxString();

		/// <summary>
		/// The screen starts at minimum brightness so the intro can fade in. The mino image is
		/// drawn off-screen, and the draw target is restored to the back buffer before returning.
		/// </summary>
		public TitleScene() {
			// 「Press Any Key」を横中央に設定する
			TitleMessage.SetCenter(370);
			// 画面の明るさを最小にする
			DxDrawing.SetMinBright();

			// バージョン情報
			var Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			// Version.ToString gives all four parts, for example 1.0.0.0.
			VersionText.DrawingString = "Version " + Version;
			// 右下に配置する
			VersionText.Y = Program.WindowSize.Height - VersionText.Height;
			// 淡い色
			VersionText.StringColor = DxColor.LightGray;

			#region 演出用ミノ画像の生成

			// 演出用ミノの色と種類をランダムで決めて生成する
			int ColorNum = DX.GetRand(7) + 1;
			// DX.GetRand(n) returns 0 through n inclusive, so ColorNum is 1 to 8. The mino type
			// covers every index of MinoType, provided its values run from 0 without gaps.
			var MinoData = new MinoData((MinoType)DX.GetRand(Enum.GetValues(typeof(MinoType)).Length - 1), (BlockColor)ColorNum);

			// 1ブロックのサイズ
			var BlockSize = BlockData.BlockSize;
			// ミノ分のサイズを持つメモリ領域を確保する
			MinoImageHandle = DX.MakeScreen(BlockSize.Width * 5, BlockSize.Height * 5, 1);
			// 描画先を確保した画像に設定する
			DX.SetDrawScreen(MinoImageHandle);
			// 塗りつぶし処理
			{
				// 画面を最大輝度にする
				DxDrawing.SetMaxBright();
				// ミノの位置を横に移動させる
				MinoData.Location = new PointF(BlockSize.Width * 2, BlockSize.Height * 2);
				// 描画を強制的に実行する
				DxDrawing.ForcedDrawing = true;
				// ミノ画像生成
				MinoData.Draw();
				// 強制描画を元に戻す
				DxDrawing.ForcedDrawing = false;
			}
			// 描画先を元に戻す
			DX.SetDrawScreen(DX.DX_SCREEN_BACK);

			#endregion

			// ミノの回転角度をランダムで設定する
			RotateNum = DX.GetRand(359);
		}

		#region private プロパティ(アクセサ・インデクサ)・メソッド

		/// <summary>
		///     演出用ミノを描画する
		/// </summary>
		private void DrawMino() {
			// 描画中である場合のみ実行する
			if (Program.IsDrawingFrame)
				// 生成した演出用ミノ画像をタイトル画像の囲いの中心にアフィン変換を上から描画する
				// 拡大率は基本ミノの5倍
				DX.DrawRotaGraph(520, 420, 5f, Math.PI / 180 * RotateNum, MinoImageHandle, DX.TRUE);
			// 表示されているミノを少しずつ回転させる
			RotateNum = (RotateNum + 0.15f) % 360;
		}

		#endregion

		#region public プロパティ(アクセサ・インデクサ)・メソッド

		public override void Update() {
			// 開始演出中
			if (IsStartUp) {
				// 開始判定
				StartUp();
				// Returning here keeps FrameCount at zero during the intro, so the 600-frame
				// auto-advance counts only waiting time.
				return;
			}

			// シーン切替判定が下りているか
			// もしくは、自動スキップ判定が下りていたら
			if (IsSceneChanging ||
				MaxFrameCount <=
				FrameCount) {
				// シーンを変更する
				ChangeScene();
				// Once either flag is set, ChangeScene runs every frame until the fade-out
				// finishes, and key checks and FrameCount stop.
				return;
			}

			// 変更判定
			CheckPressAnyKey();
			// 待機演出描画処理
			DrawWait();
			// 経過フレーム数を増やす
			FrameCount++;
		}

		#endregion

		/// <summary>
		///     開始演出処理
		/// </summary>
		private void StartUp() {
			// 何かキーを押したかを判定し、
			if (KeyManager.OK.IsNewPress) {
				// 開始演出処理を終了する
				IsStartUp = false;
				// スキップ判定を立てておく
				IsStartUpSkip = true;
				// 明るさを最大にする
				DxDrawing.SetMaxBright();
				// 待機演出処理
				DrawWait();
				// IsStartUpSkip makes CheckPressAnyKey ignore input until OK is released. Without
				// it, the key that skipped the intro would also leave the title at once.
				return;
			}

			switch (SceneNum) {
				default: return;
				// 明るさ最小で画像生成完了
				case 0:
					// 画面を最小の明るさにし初期化演出用のシーン進捗度を増やす
					DxDrawing.SetMinBright();
					SceneNum++;
					// Calls itself once so that case 1 draws in the same frame the brightness is
					// reset. The recursion stops there because SceneNum is already 1.
					StartUp();
					break;
				// 何もない黒背景
				case 1:
					// 山のない画像を表示
					BaseImage.Draw();
					// 指定したフレーム数をかけて明るくする
					if (DxDrawing.SetBrightUp(20))
						// 初期化演出用のシーン進捗度を増やす
						SceneNum++;
					break;
				// 山のない画像に横線表示
				case 2:
					BaseImage.Draw();
					if (DxDrawing.Wait(15)) {
						// 初期化演出用のシーン進捗度を増やす
						SceneNum++;
						// 描画位置を上に持っていく
						CutLineImage.WipeHeight = 0;
						// 切断音再生
						CutSound.Play();
					}
					break;
				// 上から下に四十フレームで横線描画
				case 3:
					// 山のない画像表示
					BaseImage.Draw();
					// ４０フレームかけて描画し終えたら、
					if (CutLineImage.WipeTopToBottom(40)) {
						// 演出用シーン進捗度を増やす
						SceneNum++;
					}
					break;
				// 描画済みの横線を表示
				case 4:
					// 山のない画像表示
					BaseImage.Draw();
					CutLineImage.Draw();
					// シーン進捗度を増やす
					if (DxDrawing.Wait(15))
						SceneNum++;
					break;
				// 次シーンのスライド演出
				case 5:
					// ブラック背景
					BackImage.Draw();
					// 左山の画像表示
					LeftImage.X = (int)(-SlideNumF);
					// SlideNumF still holds the previous frame's value, so the first frame draws
					// both halves at 0. It follows 420 - 420*cos(pi/40*n). At n=20 the cosine is
					// about zero, giving 420. At n=21 it is about 453, which passes 420 and
					// advances the scene. The last position drawn is therefore 420.
					LeftImage.Draw();
					// 右山の画像表示
					RightImage.X = (int)SlideNumF;
					RightImage.Draw();
					// 演出白ブロック表示
					CutLineImage.Draw();
					// スライドさせるカウンタを増やす
					SlideCount++;
					// 移動先を求める
					SlideNumF = 420f - (float)(420 * Math.Cos(Math.PI / 40 * SlideCount));
					// 移動先が描画位置を超えているか
					if (SlideNumF > 420) {
						// 崩壊音を鳴らす
						CrushSound.Play();
						// シーン進捗を増やす
						SceneNum++;
					}
					break;
				// 「壊リス」フェードイン
				case 6:
					// ブラック背景
					BackImage.Draw();
					// 透明度を増やしてフェードインさせる
					if (KowarisImage.FadeIn(20))
						// シーン進捗を増やす
						SceneNum++;
					break;
				// スライド終了後
				case 7:
					// ブラックブレンド表示
					BackImage.Draw();
					// 「壊リス」画像表示
					KowarisImage.Draw();
					if (DxDrawing.Wait(15)) {
						// チャイム音を鳴らす
						ChimeSound.Play();
						SceneNum++;
					}
					break;
				// フェードインが始まった後
				case 8:
					// ブラック背景表示
					BackImage.Draw();
					// 「壊リス」画像表示
					KowarisImage.Draw();
					// Exフェードイン
					BlackExImage.FadeIn(10);
					if (WhiteExImage.Blink(10))
						SceneNum++;
					break;
				// Ex反転処理
				case 9:
					// ブラック画像表示
					BackImage.Draw();
					// ミノを少しずつ濃くして描画する
					MinoAlpha += 10;
					// アルファ値を変更する
					DX.SetDrawBlendMode(DX.DX_BLENDMODE_ALPHA, MinoAlpha);
					DrawMino();
					// アルファ値を元に戻す
					DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
					// 「壊リス」画像表示
					KowarisImage.Draw();
					// 黒Ex表示
					BlackExImage.Draw();
					// バージョン情報のフェードイン描画
					VersionText.FadeIn(20);
					// 白Ex明暗反転でき次第 開始演出終了
					if (WhiteExImage.Blink(-10))
						IsStartUp = false;
					// With IsStartUp cleared, the next Update enters the waiting loop and starts
					// counting frames.
					break;
			}
		}

		/// <summary>
		///     待機中の演出処理
		/// </summary>
		private void DrawWait() {
			// ブラック画像表示
			BackImage.Draw();
			// 背景にミノを回転しながら描画
			DrawMino();
			// 「壊リス」画像表示
			KowarisImage.Draw();
			// 黒Ex表示
			BlackExImage.Draw();
			// バージョン情報の描画
			VersionText.Draw();
			// 「Press Any Key」テキスト表示
			int AddNum = IsBrightUp ? 4 : -4;
			// 明暗を入れ替える
			if (TitleMessage.Blink(AddNum))
				IsBrightUp = !IsBrightUp;
		}

		/// <summary>
		///     画面が押されたかどうかを判定する
		/// </summary>
		private void CheckPressAnyKey() {
			// 開始スキップ判定がおりているか
			if (IsStartUpSkip)
				// スキップ判定を解除
				IsStartUpSkip = KeyManager.OK.IsPress;
			else if (KeyInfo.CheckAnyKey()) {
				// 画面切り替え判定を立てる
				IsSceneChanging = true;
				// 音を鳴らす
				AnyKeySound.Play();
			}
		}

		/// <summary>
		///     シーンを切り替える
		/// </summary>
		private void ChangeScene() {
			// ブラック画像表示
			BackImage.Draw();
			// 背景にミノを回転しながら描画
			DrawMino();
			// 「壊リス」画像表示
			KowarisImage.Draw();
			// 黒Ex表示
			BlackExImage.Draw();
			// バージョン情報の描画
			VersionText.Draw();
			// 画面を暗くするのが終了したらシーン切り替え判定を立てる
			if (DxDrawing.SetBrightDown(20))
				NeedsChangeScene = true;
		}

		public override void CloseScene() {
			// 生成したミノ画像のDXハンドルをここで削除し、ファイナライザでは削除しない
			DX.DeleteGraph(MinoImageHandle);
			// Suppressing finalization stops the finalizer from deleting MinoImageHandle a second
			// time, since it has already been deleted just above.
			GC.SuppressFinalize(this);
			// シーンの切り替わり判定が立っている
			if (IsSceneChanging) {
				// 次のシーンをメインメニューに設定する
				NextScene = new MainMenuScene();
				// BGMを再生する
				MenuBackgroundMusic.Play();
			}
			// それ以外
			else {
				// デモ再生が可能かどうかをデーモファイルを読み込んで判断し、未読み込みの場合はnullが格納されます
				ReplayDetails TitleDemoData = LoadDemo();
				// With no usable demo, a fresh TitleScene is created, so the opening sequence
				// plays again from SceneNum 0.
				if (TitleDemoData == null)
					NextScene = new TitleScene();
				else
					// デモ画面を出す
					NextScene = new ReplayScene(TitleDemoData, true, null);
			}
		}

		/// <summary>タイトル用リプレイデータを読み込み返す。</summary>
		/// <returns>タイトル用デモリプレイデータ、読込失敗：nullを返す</returns>
		public static ReplayDetails LoadDemo() {
			// Only the listed I/O and security exceptions are caught and turned into null. Any
			// other exception propagates to the caller.
			try {
				// デモデータ一覧
				var DemoPath = Directory.GetFiles("Demo", "Demo*.dat");
				// デモデータ数が0でないか
				if (DemoPath.Length > 0) {
					// リプレイ数
					int TitleDemoNo = Settings.Default.DemoNumber;
					// デモ数が読み込み数を超えているか
					if (DemoPath.Length <= TitleDemoNo)
						TitleDemoNo = 0;

					// The index wraps to 0 when the stored number reaches the file count. For
					// example, with 3 files and DemoNumber 3, index 0 is loaded and 1 is stored
					// for the next call.
					string LoadPath = DemoPath[TitleDemoNo];
					// 次のデモ用の番号に更新
					Settings.Default.DemoNumber = TitleDemoNo + 1;

					// デモ読み込み
					string LoadExcMsg;
					// The error message from Load is discarded, and the caller sees only its
					// return value.
					return ReplayDetails.Load(LoadPath, out LoadExcMsg);
				}
			} catch (Exception exc) when (exc is DirectoryNotFoundException ||
										  exc is IOException ||
										  exc is UnauthorizedAccessException || exc is PathTooLongException ||
										  exc is NotSupportedException || exc is SecurityException) {
				// 読込失敗時はnullを返す
			}

			// Also reached when the Demo folder holds no file matching Demo*.dat.
			return null;
		}

		/// <summary>
		/// This runs only if CloseScene was never called, because CloseScene suppresses
		/// finalization.
		/// </summary>
		~TitleScene() {
			// 生成したミノ画像のDXハンドルを削除する
			DX.DeleteGraph(MinoImageHandle);
		}
	}
}
