/*
 * Lets the player spend soul points to unlock listed skills. Start wires each entry's button:
 * pointer enter shows that entry's tooltip text and points the follower at the button, pointer
 * exit hides it, and a click tries the unlock. An unlock needs a skill that is still locked and at
 * least one point; it costs one point, and the label is written only after a successful unlock.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillTree : MonoBehaviour
{
    [Header("Skill Points")]
    [SerializeField] private int soulPoints;
    [SerializeField] private TMP_Text soulPointsLabel;

    [Header("Skill Buttons")]
    [SerializeField] private List<SkillEntry> skillButtons = new List<SkillEntry>();

    [Header("Tooltip UI")]
    [SerializeField] private GameObject tooltipPanel;
    [SerializeField] private TMP_Text tooltipLabel;
    [SerializeField] private FollowCursour tooltipFollower;

    private void Awake()
    {
        // Hidden in Awake so the tooltip starts closed.
        HideTooltip();
    }

    private void Start()
    {
        RegisterHoverEvents();
    }

    private void RegisterHoverEvents()
    {
        for (int i = 0; i < skillButtons.Count; i++)
        {
            SkillEntry entry = skillButtons[i];
            // Entries with no skill or no button are skipped.
            if (entry == null || entry.Skill == null || entry.Skill.Button == null)
            {
                continue;
            }

            // Each iteration declares its own entry, so each closure below captures its own skill
            // rather than the last one in the list.
            Button targetButton = entry.Skill.Button;
            // An existing EventTrigger is reused and new entries are appended to it.
            EventTrigger trigger = targetButton.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = targetButton.gameObject.AddComponent<EventTrigger>();
            }

            if (trigger.triggers == null)
            {
                trigger.triggers = new List<EventTrigger.Entry>();
            }

            AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, _ =>
            {
                ShowTooltip(entry);
            });

            AddEventTriggerListener(trigger, EventTriggerType.PointerExit, _ =>
            {
                HideTooltip();
            });

            targetButton.onClick.AddListener(() =>
            {
                TryUnlockSkill(entry);
            });
        }
    }

    private void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, System.Action<BaseEventData> callback)
    {
        EventTrigger.Entry eventEntry = new EventTrigger.Entry
        {
            eventID = eventType
        };

        // The method group adapts the Action to the UnityAction that EventTrigger callbacks
        // expect.
        eventEntry.callback.AddListener(callback.Invoke);
        trigger.triggers.Add(eventEntry);
    }

    private void ShowTooltip(SkillEntry skillEntry)
    {
        if (skillEntry == null)
        {
            return;
        }

        if (tooltipLabel != null)
        {
            tooltipLabel.text = skillEntry.TooltipText;
        }

        if (tooltipFollower != null)
        {
            // Passes null if the entry has no button.
            RectTransform targetRect = skillEntry.Skill != null && skillEntry.Skill.Button != null
                ? skillEntry.Skill.Button.GetComponent<RectTransform>()
                : null;

            tooltipFollower.SetTarget(targetRect);
        }

        if (tooltipPanel != null)
        {
            tooltipPanel.SetActive(true);
        }
    }

    private void HideTooltip()
    {
        if (tooltipFollower != null)
        {
            tooltipFollower.ClearTarget();
        }

        if (tooltipPanel != null)
        {
            tooltipPanel.SetActive(false);
        }
    }

    private void TryUnlockSkill(SkillEntry skillEntry)
    {
        if (skillEntry == null || skillEntry.Skill == null)
        {
            return;
        }

        if (skillEntry.Skill.IsUnlocked)
        {
            return;
        }

        // With 0 points, a click does nothing.
        if (soulPoints < 1)
        {
            return;
        }

        soulPoints--;
        // Unlock cannot return false here, because the locked state was checked above.
        skillEntry.Skill.Unlock();
        UpdateSoulPointsLabel();
    }

    private void UpdateSoulPointsLabel()
    {
        if (soulPointsLabel != null)
        {
            soulPointsLabel.text = soulPoints.ToString();
        }
    }

    public void CloseSkillTree()
    {
        // Deactivates the whole skill tree object.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Pairs a skill with its tooltip text so both can be set together in the Inspector list.
    /// </summary>
    [System.Serializable]
    private class SkillEntry
    {
        [SerializeField] private Skill skill;
        [SerializeField, TextArea] private string tooltipText;

        public Skill Skill => skill;
        public string TooltipText => tooltipText;
    }
}
