/*
 * Marks a property for injection and can name the registration to use; without a name, Name stays
 * null.
 */
using System;

namespace UnityDI {
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
  public class DependencyAttribute : Attribute {
    public DependencyAttribute() {
    }

    public DependencyAttribute(string name) {
      Name = name;
    }

    public string Name { get; private set; }
  }
}
