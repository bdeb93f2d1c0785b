/*
 * Identifies a container registration by type plus an optional name, with value equality so it can
 * serve as a dictionary key. Two keys match only when both type and name are equal, and a null
 * name matches only another null name.
 */
using System;

namespace UnityDI {
  internal class ContainerKey {
    public ContainerKey(Type type) : this(type, null) {
    }

    public ContainerKey(Type type, string name) {
      Type = type;
      Name = name;
    }

    public Type Type { get; private set; }

    public string Name { get; private set; }

    protected bool Equals(ContainerKey other) {
      return Type == other.Type && string.Equals(Name, other.Name);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) {
        return false;
      }

      if (ReferenceEquals(this, obj)) {
        return true;
      }

      // Compares exact runtime types, so an instance of a subclass never equals a plain
      // ContainerKey.
      if (obj.GetType() != GetType()) {
        return false;
      }

      return Equals((ContainerKey) obj);
    }

    public override int GetHashCode() {
      // Multiplying by 397 before the XOR keeps the type and name contributions apart; a null part
      // contributes 0.
      return ((Type != null ? Type.GetHashCode() : 0) * 397) ^ (Name != null ? Name.GetHashCode() : 0);
    }

    public static bool operator ==(ContainerKey left, ContainerKey right) {
      // The static object.Equals handles nulls, so two null keys are equal and null against a key
      // is false without calling the instance method.
      return Equals(left, right);
    }

    public static bool operator !=(ContainerKey left, ContainerKey right) {
      return !Equals(left, right);
    }
  }
}
