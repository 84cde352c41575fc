/*
 * Spawns objects across the network from this spawner's position; with randomPos on, it offsets
 * each object within a unit cell by the space left around its BoxCollider2D.
 */
using UnityEngine;
using UnityEngine.Networking;

public class GameObjectSpawnerNetworking : MonoBehaviour {
    public bool randomPos = false;
    
    void Start () {
	
	}
	
	void Update () {
	}

    public void OnSpawn(GameObject go){
		if(randomPos){
            BoxCollider2D collider;
			if( (collider = go.GetComponent<BoxCollider2D>()) != null){
                // Half the room the collider leaves in a 1-unit cell: a width of 0.5 gives 0.25,
                // so x moves within ±0.25. Below 0.05 there is no offset on that axis, and an
                // object with no offset on either axis keeps its own position.
                float xDifference = (1f - collider.size.x) / 2f;
                float yDifference = (1f - collider.size.y) / 2f;
                Vector3 spawnPosition = transform.position;
                if(xDifference >= 0.05f){
                    float x = Random.Range(-xDifference, xDifference);
                    spawnPosition += Vector3.right * x;
                    go.transform.position = spawnPosition;    
                }
                if(yDifference >= 0.05f){
                    float y = Random.Range(-yDifference, yDifference);
                    spawnPosition += Vector3.up * y;
                    go.transform.position = spawnPosition;    
                }
            }
        }

		NetworkServer.Spawn(go);
    }
}
