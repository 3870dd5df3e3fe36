/*
 * Marks a property or field; the attribute carries no data of its own.
 */
using System;

namespace MarkerAttributes {
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  internal class CapabilityAttribute : Attribute {
  }
}
