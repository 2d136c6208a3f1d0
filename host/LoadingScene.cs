using UnityEngine;

namespace Host
{
    /// <summary>
    /// The "loading" scene: CutScenes with its "ScrollList", the loading label and image, and the
    /// six cut scene prefabs (tagged "CutScene") that CutScenes shows before worlds 1 and 3 and
    /// their sixth, fourteenth and last stages.
    /// </summary>
    public static class LoadingScene
    {
        public static void Build()
        {
            var cutScenes = Make.Add<CutScenes>("CutScenes", null);
            Make.Add<UIScrollList>("ScrollList", cutScenes.transform);

            var prefabs = new GameObject[6];
            for (var i = 0; i < prefabs.Length; i++)
            {
                var sprite = Make.Add<PackedSprite>("CutScene0" + (i + 1), null);
                sprite.SetSize(12f, 8f);
                sprite.gameObject.tag = "CutScene";
                prefabs[i] = EngineHost.MakePrefab(sprite.gameObject);
            }
            cutScenes._cutScenesPrefabs = prefabs;

            // Hidden until CutScenes.ChangeScene shows it with the image.
            var label = Make.Label("LoadingLabel", null, "Loading...");
            label.transform.localPosition = Make.At(0f, -4f);
            label.Hide(true);
            var image = Make.Add<PackedSprite>("LoadingImage", null);
            // The image plays "1".."3", chosen by the stage, while the next scene loads.
            image.animations = new[] { new UVAnimation("1", 1f, true), new UVAnimation("2", 1f, true), new UVAnimation("3", 1f, true) };
        }
    }
}
