/*
 * Holds a build slot's state, written and read by the build scripts: its turret object, level,
 * data and empty flag. Hovering lowers the sprite's alpha to 0.8.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class CreateTurret : MonoBehaviour
{  
    public TurretData nowData;
    public int TurretLevel;
    public GameObject Turret;
    public bool isNull = true;
    private void OnMouseEnter()
    {
        gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.8f);
    }
    private void OnMouseExit()
    {
        gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 1f);
    }
    

}
