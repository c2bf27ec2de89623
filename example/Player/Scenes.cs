// The start's stand-in for the scenes and prefabs: registers each builder with the engine stand-in.
namespace Player
{
    public static class Scenes
    {
        public static void RegisterAll()
        {
            MenuSceneBuilder.Register();
            FightSceneBuilder.Register();
            DialogPrefabs.Register();
            MapObjects.Register();
        }
    }
}
