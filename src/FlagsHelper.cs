using System;

namespace UnityEngine {
	/// <summary>
	/// Bit flags kept in a long; the enum value is the mask, so flag enums use powers of two.
	/// Callable as FlagsHelper.Set(ref field, flag) or field.Set(flag), both of which change the field.
	/// </summary>
	public static class FlagsHelper {
		public static bool IsSet<T>(ref this long flags, T flag) where T : struct, Enum {
			long mask = Convert.ToInt64(flag);
			return (flags & mask) == mask;
		}

		public static void Set<T>(ref this long flags, T flag) where T : struct, Enum {
			flags |= Convert.ToInt64(flag);
		}
	}
}
