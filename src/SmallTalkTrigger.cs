/*
 * Shows timed speech-bubble lines near this object when a collider enters its trigger. On entry,
 * if the cooldown has run out and no battle is on, the first group that passes its conditions,
 * non-empty check and chance roll is started, and the cooldown is reset. Update then advances the
 * group's timer, and the group emits each paragraph once its ShowUpTime is reached. The cooldown
 * counts down only while no group plays. Leaving the trigger or a battle starting stops the group.
 * During a game event both timers stay frozen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(Collider2D))]
public class SmallTalkTrigger : MonoBehaviour
{
    [Serializable]
    public class Paragraph
    {
        /// <summary>
        /// Id looked up in the UI multi-language table for the bubble text.
        /// </summary>
        public int MultiLanguageID;
        /// <summary>
        /// Seconds after the group starts at which this line appears.
        /// </summary>
        public float ShowUpTime;
        public float ShowUpDuration;
        /// <summary>
        /// Added to the trigger's world position to place the bubble.
        /// </summary>
        public Vector3 PositionOffset;
    }

    [Serializable]
    public class ParagraphGroup
    {
        public GEConditionGroups CondGroups = new GEConditionGroups();
        public List<Paragraph> Paragraphs = new List<Paragraph>();
        /// <summary>
        /// Probability given to XMath.ChanceCheck, rolled each time the group is considered.
        /// </summary>
        public float ShowUpChance = 1f;

        /// <summary>
        /// UpdateTime stops at the first paragraph not yet due, so it needs ascending ShowUpTime.
        /// Awake sorts once, so paragraphs added later stay unsorted.
        /// </summary>
        public void SortParagraphs()
        {
            Paragraphs.Sort((Paragraph a, Paragraph b) =>
            {
                return a.ShowUpTime.CompareTo(b.ShowUpTime);
            });
        }

        public bool IsOkeyToPlay()
        {
            // && short-circuits, so the chance is rolled only after the conditions pass and the
            // list is non-empty.
            return CondGroups.Check() && Paragraphs.Count > 0 && XMath.ChanceCheck(ShowUpChance);
        }

        public void Reset()
        {
            _nextIndexToPlay = 0;
        }

        /// <summary>
        /// Plays every paragraph from _nextIndexToPlay whose time has come. For example, with times
        /// 0, 1 and 3 at time 1.2, it plays the first two and leaves the index at 2. After the last
        /// one it emits nothing more.
        /// </summary>
        public void UpdateTime(float time, System.Action<Paragraph> onPlay)
        {
            if(Paragraphs.Count > 0)
            {
                while(_nextIndexToPlay < Paragraphs.Count)
                {
                    var para = Paragraphs[_nextIndexToPlay];
                    if (para.ShowUpTime <= time)
                    {
                        onPlay(para);
                        _nextIndexToPlay += 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        public void AddNewParagraph_Editor()
        {
            Paragraphs.Add(new Paragraph());
        }

        public void RemoveParagraph_Editor(int index)
        {
            Paragraphs.RemoveAt(index);
        }

        /// <summary>
        /// Index of the next paragraph not yet played; Reset sets it back to 0.
        /// </summary>
        private int _nextIndexToPlay;
    }
    
    public List<ParagraphGroup> ParagraphGroups = new List<ParagraphGroup>();
    public float Cooldown = 1.5f;

    private float _smallTalkTimer;
    private float _cdTimer;

    private Collider2D _collider;

    private ParagraphGroup _currParagraphGroup;

    public bool IsCooled { get { return _cdTimer <= 0f; } }

    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;
        foreach (var g in ParagraphGroups)
            g.SortParagraphs();

        _cdTimer = 0f;
    }

    private void Update()
    {
        if (Singleton<UIManager>.Instance.IsInGameEvent)
            return;

        if(_currParagraphGroup != null)
        {
            if (Singleton<BattleManager2D>.Instance.IsInBattle)
                StopCurrentParagraph();
            else
            {
                _smallTalkTimer += Time.deltaTime;
                _currParagraphGroup.UpdateTime(_smallTalkTimer, ShowParagraph);
            }
        }
        else
        {
            // Cooldown is set when a group starts but only decreases once no group is current.
            _cdTimer -= Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Entry by any collider counts here; the colliding object is not checked.
        if(IsCooled && !Singleton<BattleManager2D>.Instance.IsInBattle)
        {
            var pg = GetFirstValidParagraphGroup();
            if(pg != null)
                StartParagraphGroup(pg);
        }
    }
    
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Stops the lines without touching the cooldown.
        StopCurrentParagraph();
    }

    /// <summary>
    /// Groups are tried in list order, so a group that fails only its chance roll lets a later
    /// group play.
    /// </summary>
    private ParagraphGroup GetFirstValidParagraphGroup()
    {
        foreach(var g in ParagraphGroups)
        {
            if (g.IsOkeyToPlay())
                return g;
        }
        return null;
    }

    private void StartParagraphGroup(ParagraphGroup pg)
    {
        _currParagraphGroup = pg;
        _currParagraphGroup.Reset();
        _smallTalkTimer = 0f;
        // Cooldown starts counting only after this group has been stopped.
        _cdTimer = Cooldown;
    }

    private void StopCurrentParagraph()
    {
        _currParagraphGroup = null;
    }

    private void ShowParagraph(Paragraph para)
    {
        Vector3 pos = transform.position + para.PositionOffset;
        string txt = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(para.MultiLanguageID);
        Singleton<UIManager>.Instance.CreateSmallTalk(txt, para.ShowUpDuration, pos);
    }

    public void AddNewParagraphGroup_Editor()
    {
        ParagraphGroups.Add(new ParagraphGroup());
    }

    public void RemoveParagraphGroup_Editor(int index)
    {
        ParagraphGroups.RemoveAt(index);
    }
}
