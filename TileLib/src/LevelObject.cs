/*
 * Describes objects placed in a level and turns them into scene entities. A LevelObjectInstance
 * holds a position, a name, a definition name and string properties. Its DefinitionName is looked
 * up in the static LevelObjectDefinition registry, which supplies an image for the editor view, or
 * a type and an optional factory callback for the game view. Two definition names, TextBlock and
 * TitleTextBlock, skip the registry and become PixCollidableText showing the instance Name.
 * Properties are kept as a serializable list and read through a dictionary built from that list on
 * first access.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using PixelEngine;
using System.Globalization;

namespace TileLib
{
	public class KeyValuePair
	{
		public String Key;
		public String Value;
	}

	public class LevelObjectProperties
	{
		/// <summary>
		/// Null until the first Properties access, which builds it from KeyValuePairs.
		/// </summary>
		private Dictionary<String, String> properties;

		public List<KeyValuePair> KeyValuePairs { get; set; } = new List<KeyValuePair>();

		[XmlIgnore]
		private Dictionary<String, String> Properties
		{
			get
			{
				// When KeyValuePairs holds a key twice, the later entry wins: [speed=1, speed=2]
				// reads as 2. The field is assigned before the loop, so the recursive Properties
				// access inside the loop returns this new dictionary instead of building another.
				if (properties == null)
				{
					properties = new Dictionary<string, string>();
					for (int n = 0; n < KeyValuePairs.Count; n++)
						this.Properties[KeyValuePairs[n].Key] = KeyValuePairs[n].Value;
				}
				return properties;
			}
		}

		public bool PropertyExists(String key)
		{
			return Properties.ContainsKey(key);
		}

		public String GetProperty(String key)
		{
			// Returns null instead of throwing when the key is absent.
			if (Properties.ContainsKey(key))
				return Properties[key];
			return null;
		}

		/// <summary>
		/// On a miss the value is left untouched, so the caller's default survives; ref rather than
		/// out is what allows that.
		/// </summary>
		public bool TryGetProperty(String key, ref String value)
		{
			if (Properties.ContainsKey(key))
			{
				value = Properties[key];
				return true;
			}
			return false;
		}

		public bool TryGetProperty(String key, ref int value)
		{
			if (Properties.ContainsKey(key))
			{
				// int.Parse throws FormatException or OverflowException on text that isn't a valid
				// integer rather than returning false.
				value = int.Parse(Properties[key], CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		public bool TryGetProperty(String key, ref float value)
		{
			if (Properties.ContainsKey(key))
			{
				// Invariant culture makes "1.5" parse as one and a half whatever the machine
				// locale.
				value = float.Parse(Properties[key], CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		public void SetProperty(String key, String value)
		{
			Properties[key] = value;
		}
	}

	/// <summary>
	/// Serialized placement of one object: EditEntity is its editor representation and Entity is
	/// the game object built by Instantiate.
	/// </summary>
	public class LevelObjectInstance
	{
		public int X;
		public int Y;
		public String Name;
		public String DefinitionName;
		public LevelObjectProperties Properties = new LevelObjectProperties();
		[XmlIgnore]
		public PixCollidableObject EditEntity { get; private set; }
		[XmlIgnore]
		public Pix2DLocatableObject Entity { get; private set; }

		/// <summary>
		/// The edit entity is created only on the first call; later calls just move it to X, Y and
		/// attach it to the current scene. An unregistered DefinitionName makes GetDefinition throw
		/// KeyNotFoundException.
		/// </summary>
		public void Initialize()
		{
			if (EditEntity == null)
			{
				if (DefinitionName == "TextBlock")
				{
					PixCollidableText text = new PixCollidableText();
					text.Text = Name;
					EditEntity = text;
				}
				else if (DefinitionName == "TitleTextBlock")
				{
					PixCollidableText text = new PixCollidableText();
					text.Text = Name;
					text.Color = PixColor.Yellow;
					EditEntity = text;
				}
				else
				{
					LevelObjectDefinition definition = LevelObjectDefinition.GetDefinition(DefinitionName);
					PixEntity entity = new PixEntity();
					PixImage entityImage = PixGame.Instance.GetImage(definition.ImageName);
					// A sprite height of 0 means the whole image is one frame. Otherwise the frame
					// size is the definition's sprite size times PixGame.PixelScale, so 16×16 at
					// scale 2 gives 32×32 frames.
					if (definition.ImageSpriteHeight == 0)
					{
						entity.Animation = new PixAnimation(entityImage, entityImage.Width, entityImage.Height);
						entity.Animation.AddSequence("Default", new int[] { 0 }, 0f, false);
					}
					else
					{
						entity.Animation = new PixAnimation(entityImage,
							definition.ImageSpriteWidth * PixGame.PixelScale,
							definition.ImageSpriteHeight * PixGame.PixelScale);
						entity.Animation.AddSequence("Default", new int[] { definition.ImageSpriteFrame }, 0f, false);
						entity.Animation.PlaySequence("Default");
					}
					EditEntity = entity;
				}
			}
			EditEntity.X = X;
			EditEntity.Y = Y;
			EditEntity.SetScene(PixGame.Instance.Scene);
		}

		/// <summary>
		/// Builds a new game object on every call, replaces Entity with it, then applies position
		/// and properties through ResetEntity.
		/// </summary>
		public Pix2DLocatableObject Instantiate()
		{
			Pix2DLocatableObject instance = null;
			if (DefinitionName == "TextBlock")
			{
				PixCollidableText text = new PixCollidableText();
				text.Text = Name;
				instance = text;
			}
			else if (DefinitionName == "TitleTextBlock")
			{
				PixCollidableText text = new PixCollidableText();
				text.Text = Name;
				text.Color = PixColor.Yellow;
				instance = text;
			}
			else
			{
				LevelObjectDefinition definition = LevelObjectDefinition.GetDefinition(DefinitionName);
				// For Smoke no object is created here, so InitializeAction receives null and
				// whatever it returns is the only instance.
				if (DefinitionName != "Smoke")
				{
					instance = Activator.CreateInstance(definition.ObjectType) as Pix2DLocatableObject;
				}
				// The callback may replace the created object entirely; its return value becomes
				// Entity.
				if (definition.InitializeAction != null)
				{
					instance = definition.InitializeAction(instance, this);
				}
			}
			Entity = instance;
			ResetEntity();
			return instance;
		}

		/// <summary>
		/// Puts the entity back at the stored placement and passes the property set to objects
		/// implementing ILevelPropertyObject.
		/// </summary>
		public void ResetEntity()
		{
			if (Entity != null)
			{
				Entity.X = X;
				Entity.Y = Y;
				if (Entity is ILevelPropertyObject)
				{
					(Entity as ILevelPropertyObject).SetProperties(Properties);
				}
			}
		}
	}

	/// <summary>
	/// Static registry keyed by name; calling AddDefinition with a name already present replaces
	/// the earlier entry.
	/// </summary>
	public class LevelObjectDefinition
	{
		private static Dictionary<string, LevelObjectDefinition> definitions =
			new Dictionary<string, LevelObjectDefinition>();

		public String Name;
		public String ImageName;
		public int ImageSpriteWidth;
		public int ImageSpriteHeight;
		public int ImageSpriteFrame;
		public Type ObjectType;
		public InitializeAction InitializeAction;

		public static LevelObjectDefinition GetDefinition(String name)
		{
			return definitions[name];
		}

		public static List<LevelObjectDefinition> GetAllDefinitions()
		{
			return new List<LevelObjectDefinition>(definitions.Values);
		}

		/// <summary>
		/// Overwrites definition.Name with the registry key, so the two always match.
		/// </summary>
		public static void AddDefinition(String name, LevelObjectDefinition definition)
		{
			definition.Name = name;
			definitions[name] = definition;
		}
	}

	/// <summary>
	/// The static font initializer reads PixGame.Instance, so the game instance must exist before
	/// this class is first used.
	/// </summary>
	public class PixCollidableText : PixText
	{
		/// <summary>
		/// Shared by all text blocks; SetFont affects only text blocks created after the call,
		/// since the font and scale are copied in the constructor.
		/// </summary>
		private static PixFont font = PixGame.Instance.DefaultFont;
		private static float textScale = 1.0f;
		private static int yOffset = 0;
		private static int heightOffset = 0;

		public static void SetFont(PixFont font, float scale, int yOffset)
		{
			PixCollidableText.font = font;
			PixCollidableText.textScale = scale;
			PixCollidableText.yOffset = yOffset;
			PixCollidableText.heightOffset = yOffset * 2;
		}


		public override Rectangle BoundingBox
		{
			get
			{
				// Moves the box down by yOffset and trims 2×yOffset from its height, insetting it
				// equally at top and bottom. With yOffset 3, Y 100 and height 20, the box spans Y
				// 103 to 117.
				return new Rectangle((int)X, (int)Y + yOffset,
					(int)this.width, (int)height - heightOffset);
			}
		}

		public PixCollidableText()
		{
			Font = font;
			Scale = textScale;
			SetCollisionGroup("Obstacle");
			Depth = 0.4f;
		}
	}
}
