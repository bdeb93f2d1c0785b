using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Test setup: a fresh engine over a fresh data folder, and the inspector's part (serialized fields).</summary>
    internal static class Engine
    {
        public static string Start()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.DataFolder = folder;
            EngineHost.Reset();
            return folder;
        }

        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
