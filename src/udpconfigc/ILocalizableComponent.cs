/*
 * Extends IComponent with one parameterless LocalizeComponent method.
 */
using System.ComponentModel;

namespace com.priroza.udpconfigc
{
	public interface ILocalizableComponent : IComponent
	{
		void LocalizeComponent();
	}
}
