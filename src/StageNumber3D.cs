/*
 * Shows a number of up to three digits with up to three child MeshAtlas sprites, centred
 * horizontally. Start collects the first three children: index 0 is ones, 1 is tens and 2 is
 * hundreds. SetStageNumber only stores the value, and Update redraws when it differs from the last
 * drawn one. Each sprite name is SurName followed by the digit.
 */
using UnityEngine;

public class StageNumber3D : MonoBehaviour
{
    /// <summary>
    /// 3个数字0-9
    /// </summary>
    public int StageNum;
    public string SurName;
    private int m_num;

    private MeshAtlas[] m_stageNumber = new MeshAtlas[3];

    public float NumberXInterval = 0.7f;

    /// <summary>
    /// Starts at -1 so the first Update draws even the default value 0.
    /// </summary>
    private int m_lastNum = -1;

    public void Start()
    {
        for (int i = 0, length = transform.childCount; i < length && i < 3; i++)
        {
            Transform child = transform.GetChild(i);
            m_stageNumber[i] = child.GetComponent<MeshAtlas>();
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Waits until Start has found at least one child.
        if (m_num != m_lastNum && m_stageNumber[0] != null)
        {
            UpdateNum(m_num);
            m_lastNum = m_num;
        }
    }

    public void SetStageNumber(int number)
    {
        m_num = number;
    }

    /// <summary>
    /// With NumberXInterval 0.7, 123 puts the digits at -0.7, 0 and 0.7, and 45 puts them at -0.35
    /// and 0.35. A single digit sits at 0.
    /// </summary>
    public void UpdateNum(int number)
    {
        StageNum = number;
        float offsetX = 0;
        if (StageNum > 99)
        {
            m_stageNumber[2].gameObject.SetActive(true);
            offsetX = -NumberXInterval;
            m_stageNumber[2].spriteName = SurName + (StageNum / 100);
            m_stageNumber[2].LocalPositionX(offsetX);
            offsetX += NumberXInterval;
        }
        else
        {
            m_stageNumber[2].gameObject.SetActive(false);
            offsetX = -NumberXInterval/2;
        }

        if (StageNum > 9)
        {
            m_stageNumber[1].gameObject.SetActive(true);
            m_stageNumber[1].spriteName = SurName + ((StageNum % 100) / 10);
            m_stageNumber[1].LocalPositionX(offsetX);
            offsetX += NumberXInterval;
        }
        else
        {
            m_stageNumber[1].gameObject.SetActive(false);
            offsetX = 0;
        }

        m_stageNumber[0].spriteName = SurName + StageNum % 10;
        m_stageNumber[0].LocalPositionX(offsetX);
    }

}
