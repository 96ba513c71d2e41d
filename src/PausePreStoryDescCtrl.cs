/*
 * Shows the name, the description and the first added skill's description of the story under the
 * cursor. InitView finds the three text fields once and blanks them. Refresh fills them from a
 * StoryItem. OnHide deactivates the object and blanks the fields again, so each showing starts
 * empty until Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 套装介绍(名称，描述，加成描述)
/// 显示当前光标选中的护符
/// </summary>
public class PausePreStoryDescCtrl : MonoBehaviour
{
    private XTextMeshUGUI _txtTitle;
    private XTextMeshUGUI _txtDescription;
    private XTextMeshUGUI _txtSkillDesc;
    private bool _initialize;

    internal void InitView()
    {
        if (!_initialize)
        {
            _initialize = true;
            _txtTitle = transform.FindComponentAtPath<XTextMeshUGUI>("Title");
            _txtDescription = transform.FindComponentAtPath<XTextMeshUGUI>("Description");
            _txtSkillDesc = transform.FindComponentAtPath<XTextMeshUGUI>("SkillDescription");

            _txtTitle.EmptyLText();
            _txtDescription.EmptyLText();
            _txtSkillDesc.EmptyLText();
        }
    }

    internal void OnShow()
    {
        gameObject.SetActive(true);
    }

    internal void OnHide()
    {
        gameObject.SetActive(false);
        Clear();
    }

    /// <summary>
    /// 切换选项显示UI的描述、加成描述
    /// </summary>
    internal void Refresh(StoryItem story)
    {
        _txtTitle.SetMultipleLText(story.NameId);
        _txtDescription.SetMultipleLText(story.DescriptionId);

        StoryItemConfigure.AddSkillList addSkillList = story.ConfigData.AddSkill;
        // Only the first id in AddSkill is shown; an empty list blanks the skill text.
        if (addSkillList.Count > 0)
        {
            int skill_id = addSkillList[0];
            SkillData data = ConfigManager.SkillDatas.GetData(skill_id);
            if (data)
            {
                _txtSkillDesc.SetMultipleLText(data.DescriptionLanguageId);
            }
        }
        else
        {
            _txtSkillDesc.EmptyLText();
        }
    }

    private void Clear()
    {
        _txtTitle.EmptyLText();
        _txtDescription.EmptyLText();
        _txtSkillDesc.EmptyLText();
    }
}
