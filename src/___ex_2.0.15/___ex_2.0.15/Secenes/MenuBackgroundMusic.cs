using Kowaris_ex.DxUtility;
using System.Threading.Tasks;

namespace Kowaris_ex.Secenes
{
    class MenuBackgroundMusic
    {
        private static DxSound MenuBgm { get => DxResources.MenuBgm; }

        public static Task Play() => Task.Run(() =>
        {
            if (MenuBgm.IsPlaying) return;
            MenuBgm.Load();
            if (MenuBgm.Enabled)
                MenuBgm.PlayLoop();
        });

        public static void Stop()
        {
            MenuBgm.Stop();
            MenuBgm.Release();
        }
    }
}
