/*
 * Exception raised for container errors, such as a scene object that cannot be found by path.
 */
using System;

namespace UnityDI {
  public class ContainerException : Exception {
    public ContainerException() {
    }

    public ContainerException(string message) : base(message) {
    }

    public ContainerException(string message, Exception innerException) : base(message, innerException) {
    }
  }
}
