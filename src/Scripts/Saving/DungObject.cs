/*
 * Serializable records for a dungeon floor's save state: placed objects and drops, mobs with level
 * and health, item paths with counts, and the player's general state with equipment slots.
 */
using UnityEngine;

[System.Serializable]
public class DungObject {
    /// <summary>
    /// Assigned from a Vector3 in SetTransform, so the z component is dropped; size loses z from
    /// localScale the same way.
    /// </summary>
    public Vector2 position;
    public Quaternion rotation;
    public Vector2 size;
    public string path;
    /// <summary>
    /// When true the loader rebuilds the entry as an item drop from the SO_Item at path; when false
    /// it instantiates the prefab at path.
    /// </summary>
    public bool drop;
    public DungObject() {

    }
    public DungObject(Transform t, string path, bool drop) {
        SetTransform(t);
        this.drop = drop;
        this.path = path;
    }
    /// <summary>
    /// Leaves drop at its default false, so the entry is restored as a plain prefab.
    /// </summary>
    public DungObject(Transform t, string path) {
        SetTransform(t);
        this.path = path;
    }
    public void SetTransform(Transform t) {
        position = t.position;
        rotation = t.rotation;
        size = t.localScale;
    }
}
[System.Serializable]
public class DungMob : DungObject {
    public int lvl;
    public float hp_cur;

    public DungMob() {

    }
    public DungMob(Transform t, string path, int lvl, float hp) {
        SetTransform(t);
        this.path = path;
        this.lvl = lvl;
        this.hp_cur = hp;
    }
}
[System.Serializable]
public class DungItem {
    public string path;
    public int count;

    public DungItem() {

    }
    public DungItem(string path, int count) {
        this.path = path;
        this.count = count;
    }
}
[System.Serializable]
public class Dung {
    public int location, locationGen;
    public int hp_cur, mp_cur, xp_cur;
    public Vector2 position;
    public Quaternion rotation;
    public int inv_mod;
    public bool petAlive;
    public DungItem head, body, weapon, shieldWeapon, shield;
}
