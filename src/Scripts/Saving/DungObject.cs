using UnityEngine;

[System.Serializable]
public class DungObject {
    public Vector2 position;
    public Quaternion rotation;
    public Vector2 size;
    public string path;
    public bool drop;
    public DungObject() {

    }
    public DungObject(Transform t, string path, bool drop) {
        SetTransform(t);
        this.drop = drop;
        this.path = path;
    }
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
