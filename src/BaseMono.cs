/*
 * Base for scene objects with a width and height: Pos reads and writes the transform position,
 * DisPlay and Hide toggle active state, Dead destroys the object, and subclasses define Hit.
 */
using Object = UnityEngine.Object;
using UnityEngine;

public abstract class BaseMono : MonoBehaviour
{
    public Vector3 Pos { get => transform.position; set => transform.position = value; }
    public float width;
    public float height;
    public void DisPlay()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Dead()
    {
        Object.Destroy(gameObject);
    }
    public abstract void Hit(UnitController origin);
}
