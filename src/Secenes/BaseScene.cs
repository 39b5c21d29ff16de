/*
 * Abstract scene contract: a per-frame update, closing, and a flag plus successor for switching
 * scenes.
 */
namespace Kowaris_ex.Secenes
{
    abstract class BaseScene
    {
        public abstract void Update();

        public abstract void CloseScene();

        public bool NeedsChangeScene { get; protected set; }

        public BaseScene NextScene { get; protected set; }
    }
}
