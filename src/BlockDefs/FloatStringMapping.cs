/*
 * Turns a numeric parameter value into icon names. A FloatStringMapping pairs ranges with name
 * fragments. A FloatStringMappingGroup prefixes a base name and, when it has a dependency, first
 * selects the mapping whose dependency range contains the other parameter's value. Each range end
 * is tested as inclusive or exclusive. Lookups scan in array order, so the first match wins for
 * single lookups.
 */
using System;
using System.Linq;

namespace BlockDefs {
	internal class FloatStringMapping {
		private readonly RangeStringValue[] rangeMappings;
		private readonly Range dependencyRange;

		public FloatStringMapping(Range dependencyRange, params RangeStringValue[] mappings) {
			this.rangeMappings = mappings;
			this.dependencyRange = dependencyRange;
		}

		/// <summary>
		/// This constructor leaves dependencyRange at its default: min and max 0 with both ends
		/// exclusive, so DependencySatisfied returns false for every value.
		/// </summary>
		public FloatStringMapping(string value) {
			this.rangeMappings = new RangeStringValue[] { new RangeStringValue(Range.ALL, value) };
		}
		
		/// <summary>
		/// Returns the value of the first range that contains value, or null if none does; the
		/// order of the mappings matters when ranges overlap.
		/// </summary>
		public string Map(float value) {
			foreach (var rm in this.rangeMappings) {
				if (rm.range.ContainsValue(value)) {
					return rm.value;
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps every matching entry in array order, so overlapping ranges give several names; no
		/// match gives an empty array.
		/// </summary>
		public string [] MapMultiple(float value) {
			return this.rangeMappings
				.Where(m => m.range.ContainsValue(value))
					.Select(m => m.value)
					.ToArray();
		}

		public bool DependencySatisfied (float value) {
			return this.dependencyRange.ContainsValue (value);
		}
	}
	
	internal class FloatStringMappingGroup {
		private readonly string baseName;
		private readonly FloatStringMapping [] mappings;
		public readonly ParameterID dependency;
		public readonly bool hasDependency;

		public FloatStringMappingGroup(string baseName, bool hasDependency, ParameterID dependency, params FloatStringMapping [] mappings) {
			this.baseName = baseName;
			this.mappings = mappings;
			this.hasDependency = hasDependency;
			this.dependency = dependency;
		}

		public FloatStringMappingGroup (string baseName) {
			this.baseName = baseName;
			// A single mapping that sends all values to the empty string, so Map returns baseName
			// for every input.
			this.mappings = new [] { new FloatStringMapping(string.Empty) };
			this.hasDependency = false;
		}
		
		/// <summary>
		/// Without a dependency only mappings[0] is used. String concatenation treats null as
		/// empty, so when no range matches the result is baseName alone rather than null. Null
		/// comes back only when a dependency exists and no mapping's dependency range contains
		/// depValue.
		/// </summary>
		public string Map(float value, float depValue = 0) {
			if (!this.hasDependency) {
				return this.baseName + this.mappings [0].Map(value);
			} else  {
				foreach (var m in this.mappings) {
					if (m.DependencySatisfied(depValue)) {
						return this.baseName + m.Map (value);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Follows the same selection as Map, but keeps every match from the chosen mapping and
		/// prefixes each with baseName.
		/// </summary>
		public string [] MapMultiple(float value, float depValue = 0) {
			if (!this.hasDependency) {
				return this.mappings[0].MapMultiple(value).Select(x => this.baseName + x).ToArray();
			} else  {
				foreach (var m in this.mappings) {
					if (m.DependencySatisfied(depValue)) {
						return m.MapMultiple(value).Select(x => this.baseName + x).ToArray();
					}
				}
			}
			return null;
		}
	}

	internal struct RangeStringValue {
		public readonly Range range;
		public readonly string value;

		public RangeStringValue(Range range, string value) {
			this.range = range;
			this.value = value;
		}
	}
	
	internal struct Range {
		public readonly float min;
		public readonly float max;
		public readonly bool minInclusive;
		public readonly bool maxInclusive;

		public Range(float min, bool minInclusive, float max, bool maxInclusive) {
			this.min = min;
			this.max = max;
			this.minInclusive = minInclusive;
			this.maxInclusive = maxInclusive;
		}

		/// <summary>
		/// Both ends are infinite and inclusive, so every value except NaN is contained.
		/// </summary>
		public static Range ALL = new Range(Single.NegativeInfinity, true, Single.PositiveInfinity, true);

		/// <summary>
		/// For Range(0, true, 10, false): 5 passes the open test, 0 passes through minInclusive,
		/// and 10 fails because maxInclusive is false. NaN fails every comparison and is never
		/// contained.
		/// </summary>
		public bool ContainsValue(float v) {
			if (v > this.min && v < this.max) {
				return true;
			} else if (minInclusive && v == this.min) {
				return true;
			} else if (maxInclusive && v == this.max) {
				return true;
			} else {
				return false;
			}
		}
	}
}
