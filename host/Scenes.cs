// Host: the scene and prefab registry (stands in for Unity's build settings scene list and the
// prefab assets under Assets/Resources).
using UnityStandIn;

public static partial class Scenes
{
    public static void RegisterAll()
    {
        Engine.RegisterScene("Start", BuildStart);
        Engine.RegisterScene("Setting", BuildSetting);
        Engine.RegisterScene("End", BuildEnd);
        Engine.RegisterScene("Model1", BuildModel1);
        Engine.RegisterScene("Model2", BuildModel2);
        Engine.RegisterScene("Model3", BuildModel3);
        Engine.RegisterScene("Model7", BuildModel7);
        Engine.RegisterScene("OtherMode", BuildOtherMode);
        RegisterModePrefabs();
    }
}
