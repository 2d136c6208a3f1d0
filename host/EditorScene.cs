using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Procurios.Public;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The level-editor scene "PP_LL" (package and stage, two digits each): the stage's objects made
    /// from Resources/SerializadedLevels/PP_LL.bytes as the pool makes them, CreateLevelButton, the
    /// "Main Camera" and the helper objects that CreateLevelButton leaves out. There is no GameManager:
    /// each object activates itself in its Start.
    /// </summary>
    public static class EditorScene
    {
        /// <summary>The builder of a "PP_LL" name whose level file exists, else null (EngineHost.SceneFallback).</summary>
        public static Action Builder(string name)
        {
            if (name == null || !Regex.IsMatch(name, @"^\d\d_\d\d$") || !File.Exists(FileOf(name)))
            {
                return null;
            }
            return () => Build(name);
        }

        private static string FileOf(string name)
        {
            return Path.Combine(Application.dataPath, "Resources", "SerializadedLevels", name + ".bytes");
        }

        public static void Build(string name)
        {
            var camera = Make.Object("Main Camera", null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraFollow>();
            Make.Add<CreateLevelButton>("CreateLevelButton", null);
            Make.Object("SpriteAnimationPump", null);
            foreach (var helper in new[] { "GamePlaySpriteManager", "GamePlayBackgroundSpriteManager", "GamePlayFrontgroundSpriteManager" })
            {
                Make.Add<SpriteManager>(helper, null);
            }
            foreach (var helper in new[] { "GamePlayBackgroundCamera", "GamePlayFrontgroundCamera" })
            {
                Make.Add<Camera>(helper, null);
            }

            var file = FileOf(name);
            var creator = new ReusableObjectCreator();
            foreach (Hashtable hash in (ArrayList)JSON.JsonDecode(File.ReadAllText(file)))
            {
                var type = (ReusableObjectType)Convert.ToInt32(hash["ReusableObjectType"]);
                ((IHashtableSerializer)creator.Create(type)).Serialization = hash;
                if (type == ReusableObjectType.BossX2)
                {
                    // BossX2 finds its triggers and targets by name here; saved stages leave them out.
                    Array.ForEach(new[] { ReusableObjectType.BossX2WalkTrigger, ReusableObjectType.BossX2ShootTrigger, ReusableObjectType.BossX2ShootTarget,
                        ReusableObjectType.BossX2SawTrigger, ReusableObjectType.BossX2SawTarget }, part => creator.Create(part));
                }
            }
        }
    }
}
