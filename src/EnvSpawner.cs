/*
 * Spawns a random prefab each time this spawner has moved more than 10 units right of its last
 * spawn. Each new instance is parented under the environment holder and registered with that
 * holder's ObjectTracker, so it can be re-enabled later.
 */
using UnityEngine;

public class EnvSpawner : MonoBehaviour
{

    [SerializeField] float sinmultiplier;
    [SerializeField] float distanceDiff;
    [SerializeField] Transform player;
    Vector2 latestSpawnPoint;

    [SerializeField] GameObject envholder;

    [SerializeField] GameObject[] objects;


    // Start is called before the first frame update
    void Start()
    {
        // Starting from the spawner's own position means nothing spawns until it has first
        // travelled 10 units.
        latestSpawnPoint = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        distanceDiff = transform.position.x - latestSpawnPoint.x;
        if (distanceDiff > 10)
        {
            Spawnobject();
        }
    }

    void Spawnobject()
    {
        int randobj = Random.Range(0, objects.Length);
        // The height follows the game clock, so spawns weave between plus and minus sinmultiplier;
        // with sinmultiplier 3 and Time.time at pi/2 the object appears at y 3.
        Vector2 spawnpoint = new Vector2(transform.position.x, Mathf.Sin(Time.time) * sinmultiplier);

        GameObject go = objects[randobj];
        GameObject instance = Instantiate(go, spawnpoint, Quaternion.identity, envholder.transform);
        envholder.GetComponent<ObjectTracker>().addchild(instance);
        // Resetting the mark here keeps the distance check at zero, so the next spawn waits for
        // another 10 units.
        latestSpawnPoint = transform.position;

    }
}
