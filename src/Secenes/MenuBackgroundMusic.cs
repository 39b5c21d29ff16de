/*
 * Loads and loops the shared menu music on a background task, and stops and releases it on
 * request.
 */
using Kowaris_ex.DxUtility;
using System.Threading.Tasks;

namespace Kowaris_ex.Secenes
{
    class MenuBackgroundMusic
    {
        private static DxSound MenuBgm { get => DxResources.MenuBgm; }
        private static Task Playing = Task.CompletedTask;

        public static Task Play() => Playing = Task.Run(() =>
        {
            if (MenuBgm.IsPlaying) return;
            MenuBgm.Load();
            if (MenuBgm.Enabled)
                MenuBgm.PlayLoop();
        });

        public static void Stop()
        {
            // Waiting first keeps Stop from releasing the sound while Play is still loading it.
            Playing.Wait();
            MenuBgm.Stop();
            MenuBgm.Release();
        }
    }
}
