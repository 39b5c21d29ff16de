using DxLibDLL;
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Secenes.MenuScenes {
	/// <summary>
	///     開始と終了のフェード演出のあるシーンを表します。
	/// </summary>
	internal abstract class FadeScene : BaseScene {
		/// <summary>
		///     開始演出の進捗度
		/// </summary>
		private int SceneNum;
		/// <summary>
		/// 	開幕処理中であるかを表す値を取得します。
		/// </summary>
		protected bool IsStartUp { get; private set; } = true;
		/// <summary>
		///     シーンが切り替わったかを表す値を取得または設定します。
		/// </summary>
		protected bool IsSceneChanging { get; set; }

		/// <summary>
		///     フェード処理中であるかを表す値を示す
		/// </summary>
		protected bool IsFadeNow => IsStartUp || IsSceneChanging;

		/// <summary>
		/// 	シーンの更新を行う。
		/// </summary>
		public override void Update() {
			// NeedsChangeScene is checked first so a finished fade-out closes the scene even
			// though IsSceneChanging is still true.
			if (NeedsChangeScene)
				CloseScene();
			else if (IsSceneChanging)
				// シーンが切り替わりなら、
				ChangeScene();
			else if (IsStartUp) // 始まり場面なら、
				StartUp();
			else {
				// キー判断処理を行う
				CheckKey();
				// 待機中の描画処理を行う
				DrawWait();
			}
		}

		/// <summary>
		///     キー判定を行う。
		/// </summary>
		protected abstract void CheckKey();

		/// <summary>
		///     待機中の描画処理を行う。
		/// </summary>
		protected abstract void DrawWait();

		/// <summary>
		///     フラグ類をリセットする。
		/// </summary>
		protected void ResetFlags() {
			// Lets the scene be reused: the next Update fades in again from step 0.
			IsStartUp = true;
			IsSceneChanging = false;
			NeedsChangeScene = false;
			SceneNum = 0;
		}

		/// <summary>
		///     開始時のフェードイン処理を行う
		/// </summary>
		private void StartUp() {
			switch (SceneNum) {
				// 画面を最小の明るさにして
				case 0:
					DxDrawing.SetMinBright();
					SceneNum++;
					// Recurse so brightening begins in this same frame.
					StartUp();
					break;
				// 指定したフレーム数をかけて明るくする
				case 1:
					// Keys are not checked until the fade-in ends; only drawing runs meanwhile.
					DrawWait();
					if (DxDrawing.SetBrightUp(20))
						IsStartUp = false;
					break;
			}
		}

		/// <summary>
		/// 	シーンが切り替わる際の処理
		/// </summary>
		protected void ChangeScene() {
			// 待機中演出描画処理
			DrawWait();
			// 画面を暗くするのが終了したらシーン切り替え判定を立てる
			if (DxDrawing.SetBrightDown(20))
				NeedsChangeScene = true;
		}
	}
}
