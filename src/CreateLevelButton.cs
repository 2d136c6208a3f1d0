/*
 * Draws two debug buttons each GUI pass. "Create Level" walks every GameObject returned by
 * FindObjectsOfType and skips those matched by a name filter. Each remaining object must carry an
 * IHashtableSerializer, whose Serialization value is collected. The collected list is JSON-encoded
 * into a .bytes file named after the loaded scene. "restart" kills the Player.
 */
using System;
using System.IO;
using System.Collections;
using Procurios.Public;
using UnityEngine;

public class CreateLevelButton : MonoBehaviour {
	void Start() {
	}
	
	void Update() {
	}

	public void OnGUI() {

		// GUI.Button returns true only for the event in which it is clicked, so the export runs
		// once per click.
		if(GUI.Button(new Rect(0,0,100,20), "Create Level")){
			UnityEngine.Object[] gos = FindObjectsOfType(typeof(GameObject));
			ArrayList serializadeList = new ArrayList();
			foreach(UnityEngine.Object g in gos) {
				string name = g.name;
				// The filter combines exact names, prefixes and a suffix. For example,
				// "GamePlayBackgroundCamera" is excluded both by name and by EndsWith("Camera").
				// Excluded objects need no serializer.
				if (name != "Main Camera" &&
				    !name.StartsWith("Shadow") &&
				    name != "CreateLevelButton" &&
				    name != "InsideCollider" &&
				    name != "SpriteAnimationPump" &&
				    name != "SuperEyes" && name != "Eyes" &&
				    name != "GamePlaySpriteManager" &&
				    name != "GamePlayBackgroundSpriteManager" &&
				    name != "GamePlayFrontgroundSpriteManager" &&
				    name != "GamePlayBackgroundCamera" &&
				    name != "GamePlayFrontgroundCamera" &&
				    !name.StartsWith("PistonBot") &&
				    name != "HornPoint" && name != "BossX2Horn" &&
				    name != "BossX2ShootTarget" && 
				    name != "BossX2ShootTrigger" && 
				    name != "BossX2WalkTrigger" &&
				    name != "BossX2SawTarget" && 
				    name != "BossX2SawTrigger" &&
				    !name.StartsWith("BossX2Saw") && 	
				    name != "SawPoint" &&
				    name != "RightCollider" &&
				    name != "LeftCollider" &&
				    name != "GamePlayWallBackgroundCamera" &&
				    name != "GamePlayWallBackgroundSpriteManager" &&
				    name != "Talk" &&
				    name != "VortexBase" &&
				    name != "VortexJail" &&
				    name != "Hedgehog1" && name != "Hedgehog2" &&
				    name != "Hedgehog3" &&
				    name != "Shield" &&
				    name != "ShieldAffectedCollider" &&
				    name != "MenusCamera" &&
				    name != "OpenCollider" &&
				    !name.StartsWith("CircularSawPath") &&
				    !name.StartsWith("CircularSawMini") &&
				    !name.EndsWith("Camera") &&
				    name != "BossX3Missile" &&
				    !name.StartsWith("BossX3Beam") &&
				    name != "Launch"
				    ) {
					GameObject go = (GameObject)g;
					Component[] components = go.GetComponents(typeof(IHashtableSerializer));
					IHashtableSerializer serializer = null;
					// GetComponents already filters by the interface; the loop just takes the
					// first match.
					foreach(Component component in components){
						if (component is IHashtableSerializer){
							serializer = (IHashtableSerializer)component;
							break;
						}
					}

					// One unfiltered object without a serializer aborts the export before the file
					// is touched. Any new scene object therefore needs a serializer or a filter
					// entry.
					if (serializer == null) 
						throw new Exception(name+" dont have originator");
					
					serializadeList.Add(serializer.Serialization);
				}
			}
			
			// The existing file for this scene is deleted and rewritten. Entry order follows
			// FindObjectsOfType order.
			string fileName = Application.dataPath+"/Resources/SerializadedLevels/"+Application.loadedLevelName+".bytes";
			File.Delete(fileName);
			StreamWriter writer = new StreamWriter(fileName);
			string json =  JSON.JsonEncode(serializadeList);
			writer.Write(json);
			writer.Close();
			Debug.Log("Serialization complete:"+fileName);
		}

		if(GUI.Button(new Rect(120,0,100,20), "restart")){
						// Requires an object named "Player" that has a Player component.
						GameObject go = GameObject.Find("Player");
						go.GetComponent<Player>().Die();
		}
	}
}
