// Stand-in for Unity's UI widgets (UnityEngine.UI): only the members the menu and the score panel
// use, plus the options a host reads.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        public class OptionData { public string text; }

        public int value;
        public List<OptionData> options = new List<OptionData>();
        public void ClearOptions() { options.Clear(); }
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData { text = t })); }
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}
