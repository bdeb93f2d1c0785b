/*
 * Generates the Sound enum source file from MasterAudio's group names so that enum members match
 * the groups. BuildSoundsEnum either creates the file from a template or parses the existing enum
 * into name-number pairs. It then merges those pairs with the current group names and rewrites the
 * whole file. Existing members keep their numbers, and new groups get numbers above the previous
 * maximum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace DRARITEC.Audio
{

    /// <summary>
    /// One enum member as parsed or generated: its name and its integer value.
    /// </summary>
    [System.Serializable]
    public class EnumSound
    {
        [SerializeField]
        public string key;
        [SerializeField]
        public int value;
    }


    public class SoundBuilder : MonoBehaviour
    {
        /// <summary>
        /// Parsing starts at the None = -1 member, with any whitespace allowed around the equals
        /// sign.
        /// </summary>
        private string _patern = @"None\s*=\s*-1";

        readonly string _baseContent =
@"namespace DRARITEC.Audio
{
    /// <summary>
    /// Должен совпадать со списком звуков в Master Audio
    /// Прежде чем вставить новый звук, найди максимальный: твой звук = n+1
    /// </summary>
    /// 
    public enum Sound
    {
        {0}
    };
}";

        private string _content = string.Empty;

        readonly string _fullPathName =
            System.Environment.CurrentDirectory + "/Assets/Scripts/Audio/Sound.cs";

        private List<EnumSound> _baseSound = new List<EnumSound>();

        private List<EnumSound> _enumSound = new List<EnumSound>();


        public void BuildSoundsEnum()
        {
            if (FileManager.GetFileExists(_fullPathName) == false)
            {
                FileManager.CreateFile(_fullPathName);
                FileManager.AppendFileContents(_fullPathName, _baseContent);
                _content = _baseContent;
                // A fresh file holds only None = -1, so FindMaxValue later yields -1 and the first
                // group is numbered 0.
                _baseSound.Add(new EnumSound(){key = "None" , value = -1});
            }
            else
            {
                _content = FileManager.GetFileContents(_fullPathName);
                ParseContent();
            }

            var masterAudio = GetComponent<MasterAudio>();

            List<string> groupNames = new List<string>(masterAudio.GroupNames);
            // The first two entries of GroupNames are skipped. With fewer than two entries,
            // RemoveRange throws.
            groupNames.RemoveRange(0,2); // убираем None и Music вручную

            AddMasterAudio(groupNames);

            // The file is rebuilt from the template, not from the text read earlier, so anything
            // else in an existing file is replaced.
            _content = _baseContent.Replace("{0}", EnumBaseSound());

            FileManager.SetFileContents(_fullPathName, _content);
        }

        private void ParseContent()
        {
            string findString = Regex.Match(_content, _patern).Value;

            int startPos = _content.IndexOf(findString);
            int endPos = _content.LastIndexOf("};");

            // Takes everything from the None entry up to the last "};", which is the enum body.
            string enumeration = _content.Substring(startPos, endPos - startPos);

            string withoutLineBreaks = enumeration.Replace("\r\n",string.Empty);

            string cleanString = withoutLineBreaks.Replace(" ",string.Empty);

            // After CRLF line breaks and spaces are removed, "None = -1, Foo=3" becomes
            // "None=-1,Foo=3" and splits into None/-1 and Foo/3. int.Parse throws on a value that
            // is not an integer.
            string[] splitedArr = cleanString.Split(new char[]{','});
            _baseSound.Clear();

            foreach (var entry in splitedArr)
            {
                string[] nameAndValue = entry.Split(new char[] { '='});
                _baseSound.Add(new EnumSound(){key = nameAndValue[0], value = int.Parse(nameAndValue[1])});
            }
        }

        private void AddMasterAudio(List<string> sounds)
        {
            // The maximum is taken before entries for missing groups are dropped, so their numbers
            // are not reused for new groups.
            int value = FindMaxValue();
            value += 1;

            var cloneBaseSound = new List<EnumSound>(_baseSound);
            _baseSound.Clear();
            _baseSound.Add(new EnumSound(){key = "None", value = -1});

            //добавляем старый список звуков по значению базового MasterAudio.sounds
            foreach (var t in cloneBaseSound)
            {
                // Kept members retain their old numbers. For example, old None=-1, A=0, B=1 with
                // groups [B, C] yields None=-1, B=1, C=2.
                if (sounds.Find(s => s == t.key) != null)
                {
                    _baseSound.Add(new EnumSound(){key = t.key, value = t.value});
                }
            }

            //добавляем новые звуки
            foreach (var s in sounds)
            {
                if (cloneBaseSound.Find(t => t.key == s) != null)
                {
                    continue;
                }

                _baseSound.Add(new EnumSound(){key = s, value = value});
                value++;
            }
        }

        private string EnumBaseSound()
        {
            string[] values = new string[_baseSound.Count];
            
            for(int i =0;i < _baseSound.Count; i++)
            {
                values[i] = _baseSound[i].key + "=" + _baseSound[i].value;
            }

            // Entries are joined without a trailing comma, the form that ParseContent splits back
            // into pairs.
            return string.Join (",\r\n", values);
        }

        private int FindMaxValue()
        {
            int maximal = -1;

            foreach (var s in _baseSound)
            {
                if (s.value > maximal)
                    maximal = s.value;
            }

            return maximal;
        }
    }
}
