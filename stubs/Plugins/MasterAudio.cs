// Stand-in for Master Audio (Dark Tonic): only its namespace is imported by src.
namespace DarkTonic.MasterAudio { internal static class MasterAudioNamespace { } }
