using System;
using System.Collections.Generic;
using System.IO;
using DRARITEC.Audio;
using DRARITEC.Unity.Extensions;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace DRARITEC.Animation
{
    public class AnimationStateInfo
    {
        public string Name { get; set; }
        public string FullName { get; set; }

        public List<AnimationStateInfo> Child { get; set; }

        public int FrameCount { get; set; }

        public int NTimeToFrame(float time)
        {
            return (int) (FrameCount*time);
        }

        public float FrameToNTime(int frame)
        {
            return (float)frame / (float)FrameCount;
        }
    }

    public class AnimationXMLSerializer
    {
        private const string PathToControllerBackups = "/Resources/SavedSettings/CharControllers";
        private const string XmlPostfix = ".xml";

        public static void SaveFile<T>(string path, string filename, T obj) where T : class
        {
            string filePath = path + "/" + filename + XmlPostfix;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);                
            }

            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    CloseOutput = false,
                    Encoding = System.Text.Encoding.UTF8,
                    OmitXmlDeclaration = false,
                    Indent = true                    
                };
                
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add(string.Empty, string.Empty);
                    serializer.Serialize(writer, obj, ns);
                    stream.Flush();
                    stream.Close();
                }
            }
        }

        public static T LoadFile<T>(string path, string filename) where T : class, new()
        {
            string filePath = path + "/" + filename + XmlPostfix;

            if (!Directory.Exists(path) || !File.Exists(filePath))
            {
                Debug.LogWarning(string.Format("Couldn't find file \"{0}\" at \"{1}\"!", filename + XmlPostfix, path));
                return default(T);    
            }

            T result;

            using (FileStream stream = new FileStream(filePath, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);                              
                result = (T) serializer.Deserialize(stream);
                stream.Flush();
                stream.Close();
            }

            return result;
        }

        public static T LoadFromResources<T>(string path, string filename) where T : class
        {
            string resourcesPath = path.Substring(("/Resources/").Length) + "/" + filename;
            T result;
            TextAsset text = Resources.Load(resourcesPath, typeof(TextAsset)) as TextAsset;

            if (text == null)
            {
                Debug.LogWarning(string.Format("Couldn't find file \"{0}\" at \"{1}\"!", filename, resourcesPath + XmlPostfix));
                return default(T);
            }

            using (TextReader stream = new StringReader(text.text))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);
                result = (T)serializer.Deserialize(stream);
            }

            return result;
        }

        public static void BackupSettings<T>(T obj, List<AnimationStateInfo> animationStateInfos = null, string name = null) where T : class, new()
        {
#if UNITY_EDITOR
            if (typeof(T) == typeof(BaseAnimationController))
            {
                var controller = (obj as BaseAnimationController);
                name = controller.SceneObjectName;
                name = (name == "characterDummy" || name == "CharacterPrefab(Clone)") ? name = "anechka" : name;
                var serializer = new CharacterAnimationControllerXmlProxy(name, controller, animationStateInfos);
                SaveFile(PathToControllerBackups.AbsolutePath(), name, serializer);                
            }
#endif
        }

        public static void RestoreSettings<T>(T obj, string name = null) where T : class, new()
        {
            if (typeof(T) == typeof(BaseAnimationController))
            {
                var controller = (obj as BaseAnimationController);
                name = name ?? controller.gameObject.GetPrefabName();
                var serializer = LoadFromResources<CharacterAnimationControllerXmlProxy>(PathToControllerBackups, name) ;
                if (serializer != null)
                {
                    serializer.LoadSettings(ref controller);
                }
                else
                {
                    Debug.LogWarning(string.Format("Couldn't restore settings for \"{0}\" of type \"{1}\"", name, typeof(T)));
                }
            }
        }
    }

    public class CharacterAnimationControllerXmlProxy
    {
        [XmlAttribute("Name")]
        public string Name;
        [XmlArray("AudioEvents")]
        public List<AudioEventProxy> AudioEvents = new List<AudioEventProxy>();
        [XmlArray("CompositeFXEvents")]
        public List<CompositeFXProxy> CompositeFXEvents = new List<CompositeFXProxy>();

        public CharacterAnimationControllerXmlProxy()
        {
        }

        public CharacterAnimationControllerXmlProxy(string name, BaseAnimationController controller, List<AnimationStateInfo> animationStateInfos = null)
        {
            Name = name;
            AddAudioEvents(controller.AnimationEvents.OfType<SoundAnimationEvent>(), animationStateInfos);
            AddCompositeFxEvents(controller.AnimationEvents.OfType<CompositeFXEvent>(), animationStateInfos);
            Debug.Log(string.Format("Made a backup for \"{0}\".", controller.name));
        }

        public void LoadSettings(ref BaseAnimationController controller)
        {
            controller.AnimationEvents = new List<IAnimationEvent>();
            foreach (AudioEventProxy aep in AudioEvents)
            {
                var ae = new SoundAnimationEvent();
                aep.LoadSettings(ref ae, controller.transform);
                controller.AnimationEvents.Add(ae);
            }
            foreach (CompositeFXProxy cep in CompositeFXEvents)
            {
                CompositeFXEvent fx = new CompositeFXEvent();
                cep.LoadSettings(ref fx, controller.transform);
                controller.AnimationEvents.Add(fx);
            }

            Debug.Log(string.Format("Restored events count: {0} audio, {1} composite fx", AudioEvents.Count, CompositeFXEvents.Count));
            Debug.Log(string.Format("\"{0}\" restored from backup.", controller.name));
        }

        private void AddAudioEvents(IEnumerable<SoundAnimationEvent> events, List<AnimationStateInfo> animationStateInfos)
        {
            foreach (SoundAnimationEvent eventAE in events)
            {
                if (eventAE.SubStateName == null || animationStateInfos == null)
                {
                    AudioEvents.Add(new AudioEventProxy(eventAE));
                }
                else
                {
                    AudioEvent(eventAE, animationStateInfos);
                }
            }
        }

        private void AudioEvent(SoundAnimationEvent eventAE, List<AnimationStateInfo> animationStateInfos)
        {
            foreach (var ssi in animationStateInfos)
            {
                if (ssi.FullName == eventAE.AnimationName || Contains(ssi.FullName.Split('.'), eventAE.AnimationName.Split('.')))
                {
                    if (ssi.Child != null)
                    {
                        AudioEvent(eventAE, ssi.Child);
                    }
                    else
                    {
                        string temp = eventAE.AnimationName;
                        eventAE.AnimationName = ssi.FullName;
                        AudioEvents.Add(new AudioEventProxy(eventAE));
                        eventAE.AnimationName = temp;
                    }                    
                }
                else
                {
                    if (ssi.Child != null)
                    {
                        AudioEvent(eventAE, ssi.Child);
                    }
                }
            }
        }

        private void AddCompositeFxEvents(IEnumerable<CompositeFXEvent> events, List<AnimationStateInfo> animationStateInfos)
        {
            foreach (CompositeFXEvent eventFX in events)
            {
                if (eventFX.SubStateName == null || animationStateInfos == null)
                {
                    CompositeFXEvents.Add(new CompositeFXProxy(eventFX));
                }
                else
                {
                    CompositeFXEvent(eventFX, animationStateInfos);
                }

            }
        }

        private void CompositeFXEvent(CompositeFXEvent eventFX, List<AnimationStateInfo> animationStateInfos)
        {
            foreach (var ssi in animationStateInfos)
            {
                if (ssi.FullName == eventFX.AnimationName || Contains(ssi.FullName.Split('.'), eventFX.AnimationName.Split('.')))
                {
                    if (ssi.Child != null)
                    {
                        CompositeFXEvent(eventFX, ssi.Child);
                    }
                    else
                    {
                        string temp = eventFX.AnimationName;
                        eventFX.AnimationName = ssi.FullName;
                        CompositeFXEvents.Add(new CompositeFXProxy(eventFX));
                        eventFX.AnimationName = temp;
                    }
                }
                else
                {
                    if (ssi.Child != null)
                    {
                        CompositeFXEvent(eventFX, ssi.Child);
                    }
                }
            }
        }
        private bool Contains(string[] fullNames, string[] names)
        {
            foreach (var name in names)
            {
                if (!fullNames.Contains(name))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [XmlType("AudioEvent")]
    public class AudioEventProxy
    {
        [XmlAttribute("SubStateName")]
        public string SubStateName;
        [XmlAttribute("AnimationName")]
        public string AnimName;
        [XmlAttribute("TimeToPlay")]
        public float TimeToPlay;
        [XmlAttribute("TimeToStop")]
        public float TimeToStop = -1f;
        [XmlAttribute("IsSmooth")]
        public bool IsSmooth;
        [XmlAttribute("Smooth")]
        public float Smooth;
        [XmlAttribute("Sound")]
        public Sound Sound;

        public AudioEventProxy()
        {
           
        }

        public AudioEventProxy(SoundAnimationEvent parent)
        {
            SubStateName = parent.SubStateName;
            AnimName = parent.AnimationName;
            TimeToPlay = string.IsNullOrEmpty(SubStateName) ? parent.TimeToPlay : 0f;
            TimeToStop = parent.TimeToStop;
            Sound = parent.Sound;
            IsSmooth = parent.IsSmooth;
            Smooth = parent.Smooth;
        }

        public void LoadSettings(ref SoundAnimationEvent target, Transform controllerTransform)
        {
            target.SubStateName = SubStateName;
            target.AnimationName = AnimName;
            target.TimeToPlay = TimeToPlay;
            target.TimeToStop = TimeToStop;
            target.Sound = Sound;
            target.TargetGameObject = controllerTransform.gameObject;
            target.IsSmooth = IsSmooth;
            target.Smooth = Smooth;
        }
    }

    [XmlType("CompositeFX")]
    public class CompositeFXProxy
    {
        [XmlAttribute("SubStateName")]
        public string SubStateName;
        [XmlAttribute("AnimationName")]
        public string AnimName;
        [XmlAttribute("TimeToPlay")]
        public float TimeToPlay;
        [XmlAttribute("TimeToStop")]
        public float TimeToStop;
        [XmlAttribute("StayOnScene")]
        public bool StayOnScene;
        [XmlAttribute("FXName")]
        public string FXName;
        [XmlAttribute("MountPoints")]
        public string[] MountPoints;

        public CompositeFXProxy()
        {
            
        }

        public CompositeFXProxy(CompositeFXEvent parent)
        {
            SubStateName = parent.SubStateName;
            AnimName = parent.AnimationName;
            TimeToPlay = string.IsNullOrEmpty(SubStateName) ? parent.TimeToPlay : 0f;
            TimeToStop = parent.TimeToStop;
            StayOnScene = parent.StayOnScene;
            FXName = parent.FXName;
            MountPoints = new string[parent.MountPointsCount];
            for (int i = 0; i < parent.MountPointsCount; ++i)
            {
                // The attribute is a space-separated list, so spaces in a name are encoded.
                MountPoints[i] = XmlConvert.EncodeName(parent.GetMountPoint(i).name);
            }
        }

        public void LoadSettings(ref CompositeFXEvent target, Transform controllerTransform)
        {
            target.SubStateName = SubStateName;
            target.AnimationName = AnimName;
            target.TimeToPlay = TimeToPlay;
            target.TimeToStop = TimeToStop;
            target.StayOnScene = StayOnScene;
            target.FXName = FXName;
            target.FXContainer = controllerTransform.GetComponentInChildren<FXContainer>();
            int idx = 0;
            foreach (string mountPoint in MountPoints)
            {
                target.SetMountPoint(idx++, controllerTransform.gameObject.FindChildRecoursively(XmlConvert.DecodeName(mountPoint)));
            }
        }
    }
}
