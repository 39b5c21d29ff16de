/*
 * Holds the current scene, starting from TitleScene, and sets the global DxLib font state once on
 * construction.
 */
using Kowaris_ex.Secenes;
using DxLibDLL;

namespace Kowaris_ex
{
    class SceneManager
    {
        BaseScene Scene = new TitleScene();

        public SceneManager()
        {
            DX.ChangeFont(DxUtility.DxString.DefaultFontName);

            DX.ChangeFontType(DX.DX_FONTTYPE_ANTIALIASING_8X8);

            DX.SetFontSize(30);
        }

        /// <summary>
        /// シーンを更新
        /// </summary>
        public void Update()
        {
            // The old scene is closed before it is replaced, and the new scene updates in the same
            // call.
            if (Scene.NeedsChangeScene)
            {
                Scene.CloseScene();
                Scene = Scene.NextScene;
            }

            Scene.Update();
        } // end of Update
    } // end of class SceneManager
}
