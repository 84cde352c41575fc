// Replacement of the X_UniTMX tile-map plug-in: what every TMX layer has (name, properties, its scene object).
using System.Collections.Generic;
using UnityEngine;

namespace X_UniTMX
{
	public abstract class Layer
	{
		internal Dictionary<string, string> properties;

		public string Name { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		/// <summary>The layer's object in the scene; the map loader creates it.</summary>
		public GameObject LayerGameObject { get; set; }

		protected Layer(string name, int width, int height, Dictionary<string, string> properties)
		{
			Name = name;
			Width = width;
			Height = height;
			this.properties = properties;
		}

		public string GetPropertyAsString(string name)
		{
			return TmxProperties.AsString(properties, name);
		}

		public bool GetPropertyAsBoolean(string name)
		{
			return TmxProperties.AsBoolean(properties, name);
		}
	}
}
