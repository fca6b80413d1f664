// Stand-in for the RG Game Camera Unity store package's camera modes (RG_GameCamera.Modes): CameraMode with its
// Configuration and the Type enum. Nothing moves a camera; the mode keeps its type and configuration.
namespace RG_GameCamera.Modes
{
    /// <summary>The kinds of camera mode.</summary>
    public enum Type
    {
        RPG,
        RTS
    }

    /// <summary>One camera mode and its configuration.</summary>
    public class CameraMode
    {
        internal CameraMode(Type type)
        {
            Type = type;
        }

        /// <summary>The kind of this mode.</summary>
        internal Type Type { get; }

        /// <summary>The configuration values of this mode.</summary>
        public global::RG_GameCamera.Config.Config Configuration { get; } = new global::RG_GameCamera.Config.Config();

        /// <summary>Selects the named set of configuration values this mode uses (no camera reads them here).</summary>
        public void SetCameraConfigMode(string modeName)
        {
        }
    }
}
