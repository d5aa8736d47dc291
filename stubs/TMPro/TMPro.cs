// Stand-in for TextMeshPro (TMPro): texts keep their string, color and size, links are read from the <link> tags, and TMP_Dropdown's value invokes onValueChanged as TMP does; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left = 0x201,
        Center = 0x202
    }

    public abstract class TMP_Text : Graphic
    {
        private static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>");

        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;

        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);

        // The links of the current text, in the order their tags appear.
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                if (_text != null)
                {
                    foreach (Match match in LinkTag.Matches(_text))
                    {
                        links.Add(new TMP_LinkInfo(match.Groups[1].Value));
                    }
                }
                return new TMP_TextInfo(links.ToArray());
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;

        public TMP_TextInfo(TMP_LinkInfo[] links)
        {
            linkInfo = links;
        }
    }

    public struct TMP_LinkInfo
    {
        private readonly string _linkId;

        public TMP_LinkInfo(string linkId)
        {
            _linkId = linkId;
        }

        public string GetLinkID()
        {
            return _linkId;
        }
    }

    public static class TMP_TextUtilities
    {
        // No text is laid out, so no link lies under any point.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // Clamped to the options; with no options, or the same value, nothing changes and no listener runs.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData(option));
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
