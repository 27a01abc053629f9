/*
 * Exposes a field's runtime handle so persistent fields can be cached by handle.
 */
using System;
using System.Reflection;

namespace LanvoRix
{
	public static class FieldInfoExtensions {
		public static RuntimeFieldHandle GetFieldHandle( this FieldInfo field ) {
			return field.FieldHandle;
		}
	}
}
