/*
 * Base for the fluent builders. The generic CreateButton overloads turn an IExternalCommand class
 * into its Type and forward to the subclass's abstract CreateButton. They return the builder type
 * T so calls can be chained.
 */
using System;
using Autodesk.Revit.UI;
using Zenvavan.RevitRibbonUtility.Button;
using PushButtonData = Zenvavan.RevitRibbonUtility.Button.PushButtonData;

namespace Zenvavan.RevitRibbonUtility
{
	public abstract class UtilityPushButton<T>
	{
		protected abstract T CreateButton(string name, string text, Type externalCommandType, Action<PushButtonData> action);

		public T CreateButton<TExternalCommandClass>(string name, string title, Action<PushButtonData> action) where TExternalCommandClass : class, IExternalCommand
		{
			var type = typeof(TExternalCommandClass);

			return CreateButton(name, title, type, action);
		}

		public T CreateButton<TExternalCommandClass>(string title, Action<PushButtonData> action) where TExternalCommandClass : class, IExternalCommand
		{
			var type = typeof(TExternalCommandClass);

			// Without a given name, a fresh GUID string becomes the button's name.
			return CreateButton(Guid.NewGuid().ToString(), title, type, action);
		}
	}
}
