/*
 * Named Unity layers are held as static Layer objects that look up their index and mask by name on
 * first use. ClickMask is a shortcut for the ClickEvent mask.
 */
using System;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public static class Layers
    {
        public static Layer IgnoreRaycast = new Layer("Ignore Raycast");
        public static Layer Water = new Layer("Water");
        public static Layer Default = new Layer("Default");
        public static Layer Static = new Layer("Static");
        public static Layer ClickEvent = new Layer("ClickEvent");
        public static Layer Navigation = new Layer("Navigation");
        public static Layer Obstacle = new Layer("Obstacle");
        public static Layer UI = new Layer("UI");
        public static Layer UI3D = new Layer("3DUI");
        public static Layer CameraAdjustment = new Layer("CameraAdjustment");
        public static Layer CameraFade = new Layer("CameraFade");
        public static Layer Player = new Layer("Player");
        public static Layer Player_LP = new Layer("Player_LP");

        public class Layer
        {
            private String name;
            private int index;
            private int mask;
            private bool inited;

            /// <summary>
            /// The constructor stores only the name; the LayerMask lookups wait until LayerIndex or
            /// Mask is first read.
            /// </summary>
            public Layer(string name)
            {
                this.name = name;
                inited = false;
                if (index == -1)
                {
                    throw new System.Exception("No layer specified for " + name);
                }
            }

            /// <summary>
            /// Runs once per layer. LayerMask.NameToLayer returns -1 for a name the project does
            /// not define. Example: a layer at index 8 yields a mask of 1 &lt;&lt; 8, which is 256.
            /// </summary>
            void Init()
            {
                if (!inited)
                {
                    index = LayerMask.NameToLayer(name);
                    mask = LayerMask.GetMask(new string[] {name});
                    inited = true;
                }
            }

            public string Name
            {
                get{ return name;}
            }

            public int LayerIndex
            {
                get
                {
                    Init();                    
                    return index;
                }
            }

            public int Mask
            {
                get
                {
                    Init();                    
                    return mask;
                }
            }

            public override String ToString()
            {
                return name;
            }
        }

        /// <summary>
        /// A one-layer mask containing only ClickEvent.
        /// </summary>
        public static int ClickMask()
        {
            return Layers.ClickEvent.Mask;
        }
    }
}
