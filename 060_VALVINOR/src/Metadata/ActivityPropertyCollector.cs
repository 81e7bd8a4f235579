/*
 * Exposes an activity's declared properties as IObjectProperty wrappers: each name in
 * activity.Properties is matched to a public CLR property on the activity's runtime type, and
 * every match becomes a ReflectionProperty that reads and writes the live object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Activity = VALVINOR.Core.Activity;
using Property = VALVINOR.Core.Property;

namespace VALVINOR.Metadata
{
	public sealed class ActivityPropertyCollector : IPropertyCollector<Activity>, IPropertyCollector
	{
		public IReadOnlyCollection<IObjectProperty> GetProperties(Activity activity)
		{
			if (activity == null) throw new ArgumentNullException(nameof(activity));

			var activityType = activity.GetType();
			// Capacity starts at the declared count; names without a CLR property are skipped, and
			// TrimExcess then drops the unused slots.
			var properties = new List<IObjectProperty>(activity.Properties.Count);

			foreach (var p in activity.Properties)
			{
				var propertyInfo = activityType.GetProperty(p.Name);

				if (propertyInfo != null)
				{
					properties.Add(new ReflectionProperty(activity, propertyInfo));
				}
			}

			properties.TrimExcess();

			return properties;
		}

		IReadOnlyCollection<IObjectProperty> IPropertyCollector.GetProperties(object obj)
		{
			if (obj == null) throw new ArgumentNullException(nameof(obj));

			// A non-activity object gives an empty collection rather than an error.
			if (obj is not Activity activity) return Array.Empty<IObjectProperty>();

			return GetProperties(activity);
		}
	}

	internal sealed class ReflectionProperty : IObjectProperty
	{
		private readonly object _obj;
		private readonly PropertyInfo _propertyInfo;

		internal ReflectionProperty(object obj, PropertyInfo propertyInfo)
		{
			_obj = obj;
			_propertyInfo = propertyInfo;
		}

		public string Name => _propertyInfo.Name;

		public Type Type => _propertyInfo.PropertyType;

		public object Value
		{
			get => _propertyInfo.GetValue(_obj);
			// Every read and write goes straight to the object through reflection; nothing is
			// cached.
			set => _propertyInfo.SetValue(_obj, value);
		}
	}
}
