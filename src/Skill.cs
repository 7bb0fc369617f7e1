/*
 * Shows one skill-tree node. Child 0 is a cost badge, visible while PlayerPrefs holds 0 for
 * detail.skillName and hidden once it holds 1. Update rechecks the key every frame, so the badge
 * reacts as soon as the skill is learned. Hovering shows Hint with the skill's name and
 * description.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Skill : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject Hint;             //鼠标放上去浮出的面板
    public Skilldetail detail;          //技能天赋具体的显示内容
    public int needNumber;              //支付所需前置分数
    public int nowWillChange;           //此时修改前后的余额数量
    // Start is called before the first frame update
    void Start()
    {//判断技能树是否已经学过
        if (PlayerPrefs.GetInt(detail.skillName, 0) == 0)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            // The cost text is written only here, in Start.
            gameObject.transform.GetChild(0).Find("Text").gameObject.GetComponent<Text>().text = detail.needStar.ToString();
        }
        else
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerPrefs.GetInt(detail.skillName, 0) == 1)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Hint.SetActive(true);
        Hint.transform.GetChild(0).gameObject.GetComponent<Text>().text = detail.skillName;
        Hint.transform.GetChild(1).gameObject.GetComponent<Text>().text = detail.description;
        // Hint sits at a fixed offset of 90 right and 20 down from the node, in world units.
        Hint.transform.position = gameObject.transform.position + new Vector3(90, -20, 0);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hint.SetActive(false);
    }
}
