/*
 * Debug settings stored as a ScriptableObject asset, created from the Assets/GameDebugger menu
 * entry with the default name DebuggerConfig. It holds a model, a version string, a channel, a
 * start status and boolean switches that all default to false. DebuggerManager is a singleton that
 * only holds a reference to one such asset.
 */
using UnityEngine;

namespace Framework.Debugger
{
    [CreateAssetMenu(menuName = "Assets/GameDebugger", fileName = "DebuggerConfig")]
    public class Debugger : ScriptableObject
    {
        public DebuggerModel DebuggerModel;

        public string GameVersion;

        public AppChannel AppChannel;

        public string StartStatus;

        public bool IsSaveGameInEditModel = false;

        public bool IsLoadGameInEditModel = false;

        public bool IsShowCheatUI = false;
        public bool IsStepOverAdvertise = false;
        public bool IsEncryptionSaveData = false;
        public bool IsDataReturnInEditor = false;
        public bool IsOnlyScreenInputInEditor = false;
        public bool IsOpenNewGuideInEditor = false;
        public bool IsLoadDecorationInEditor = false;
    }

    public class DebuggerManager : SingletonDontDestroy<DebuggerManager>
    {
        public Debugger Debugger;
    }
}
