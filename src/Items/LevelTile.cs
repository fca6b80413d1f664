using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Zenvodor.XQuest1.Common;
using static Zenvodor.XQuest1.Common.XQConsts;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Items.Decorations;
using Zenvodor.XQuest1.Items.Particles;
using UnityEngine;
using Object = System.Object;

namespace Zenvodor.XQuest1.Items
{
	/// <summary>
	/// One map tile and its scene visual; it can be built from an asset or cloned as a 1x1 copy.
	/// </summary>
	public class LevelTile
	{
		/// <summary>
		/// The short JSON keys are the persisted format, so renaming them makes previously saved
		/// tiles unreadable.
		/// </summary>
		[JsonProperty("tt")]
		public LevelTileTypes      TileType;
		[JsonProperty("tid")]
		public int             TileId;
		// ReSharper disable once NotAccessedField.Local
		[XmlIgnore] [JsonIgnore]
		public GameObject      Visual;	//the game object reference
		/// <summary>
		/// Scene objects are rebuilt by Init after loading, so they are never serialized.
		/// </summary>
		[XmlIgnore]	[JsonIgnore]
		public GameObject      Fog;	//fog cloud

		/// <summary>
		/// The private field is saved under "ivh" and the property is saved under "ivhh", so both
		/// keys appear in the JSON.
		/// </summary>
		[JsonProperty("ivh")]
		private Boolean    _isVisibleToHeroes;
		[JsonProperty("imp")]
		public string          ImagePath;		//the asset's image
		[JsonProperty("r")]
		public int             Row;			//level row index (NOT pixel coords)
		[JsonProperty("c")]
		public int             Col;			//level column index (NOT pixel coords)
		[JsonProperty("rt")]
		public int             Rotation;		//rotation degrees. Default is 0
		[JsonProperty("hr")]
		public int             HeightRows;	//how many rows does this fill
		[JsonProperty("wc")]
		public int             WidthCols;		//how many columns does this fill
		[JsonProperty("ohr")]
		public int             OriginalHeightRows;	//the origninal hRows value before taking into account the rotation
		[JsonProperty("owc")]
		public int             OriginalWidthCols;	//the origninal WCols value before taking into account the rotation
		[JsonProperty("hbs")]
		public Boolean		   HasBeenSearched;		//has searched once all enemies are dead
		[JsonProperty("hbst")]
		public Boolean			HasBeenSearchedTreasures;	//has been searched for items/gold
		[JsonProperty("ic")]
		public bool			   IsClonedTile;
		[JsonProperty("iss")]
		public Boolean		IsOnSecondSheet;	//if the tile is on the second sheet

		public LevelTile()
		{
		}

		public LevelTile(MapItem assetTile, int row, int col, int tileId)
		{
			Init(assetTile, row, col, tileId);
		}

		/// <summary>
		/// Any exception is logged and swallowed, which can leave the tile only partly filled in.
		/// </summary>
		private void Init(MapItem assetTile, int row, int col, int tileId)
		{
			try
			{
				TileId = tileId;
				// On cloned-tile maps, room tiles become path tiles; other types keep the type
				// mapped from the asset.
				TileType = LevelHelper.GetTileTypeByAsset(assetTile.Tile);
				// this is for the secret levels in free-random, which have cloned tiles.
				// anything except empty tile should be changed to a path tile, so that it gives free way around the corridors, and blocked only around the items
				if (XQGameContext.HasClonedTiles && TileType == LevelTileTypes.room)
				{
					TileType = LevelTileTypes.path;
				}
				ImagePath = LevelHelper.GetTileVariation(assetTile.Tile.Name);
				Row = row;
				Col = col;
				HeightRows = assetTile.Tile.HRows;
				WidthCols = assetTile.Tile.WCols;
				HasBeenSearched = false;
				HasBeenSearchedTreasures = false;

				//defensive coding
				if (HeightRows <= 0) { HeightRows = 1; }
				if (WidthCols <= 0) { WidthCols = 1; }

				// Sizes are clamped to at least 1 before being recorded as the unrotated
				// originals.
				OriginalWidthCols = WidthCols;
				OriginalHeightRows = HeightRows;
				// The visual is created only after the fields above are set, because Init reads
				// Row, Col, sizes, Rotation and ImagePath.
				Init();
			}
			catch (Exception ex)
			{
				Debug.Log("---> Error loading level tile: " + ex);
			}
		}


		//returns the fixed quaternion rotation value)
		private int GetFixedRotation()
		{
			return Rotation;
		}

		/// <summary>
		/// Creates the scene visual from the current fields and applies the visibility state; it is
		/// also called after deserialization or cloning.
		/// </summary>
		public void Init()
		{
			try
			{
				//get the center point of the square. The center is relative to the rotation of the square
				Rect rect = LevelHelper.GetTileLocation(Row, Col, HeightRows, WidthCols, Rotation);
				// The y offset of -0.06 places the tile slightly below the ground plane; rect.y
				// maps to world z.
				Vector3 location = new Vector3(rect.x, -0.06f, rect.y);
				
				//rotation
				Quaternion myRotation = Quaternion.Euler(new Vector3(0f, GetFixedRotation(), 0f));

				//load the actual prefab asset
				if (!IsClonedTile)
				{
                    // Cloned tiles and tiles with no image get no Visual, so the later light and
                    // particle updates do nothing for them.
                    if (ImagePath != null && ImagePath.Length > 0)
                    {
                        GameObject asset = LevelPrefabs.Instance.GetGameTilePrefab(ImagePath);
                        Visual = UnityEngine.Object.Instantiate(asset, location, myRotation);
                    }
				}

				UpdateVisibleToHeroes();
			}
			catch (Exception i)
			{
				Debug.Log("---> Error loading level tile: " + ImagePath + " " + i);
			}
		}
		


		/// <summary>
		/// The setter refreshes lights only when the value actually changes.
		/// </summary>
		[JsonProperty("ivhh")]
		public Boolean IsVisibleToHeroes
		{
			get
			{
				return _isVisibleToHeroes;
			}
			set
			{
				// Assigning the same value does nothing, so repeated assignments cost nothing.
				if (_isVisibleToHeroes != value)
				{
					_isVisibleToHeroes = value;
					UpdateVisibleToHeroes();
				}
			}
		}

		/// <summary>
		/// Empty tiles stay dark even when visible, unless IsFogRemovedOnEmpty is set.
		/// </summary>
		private void UpdateVisibleToHeroes()
		{
			if (Visual != null)
			{
				//if heroes are here, turn the lights on
				if (_isVisibleToHeroes &&
					(XQGameContext.IsFogRemovedOnEmpty || TileType != LevelTileTypes.empty))
				{
					// Lights fade in when switched on but are cut immediately when switched off.
					SwitchLights(true, false);
					SwitchParticles(true);
				}
				else
				{
					SwitchLights(false, true);
					SwitchParticles(false);
				}
			}
		}

		// creates a dummy tile
		public LevelTile CreateClone(int row, int col)
		{
			// The clone is always 1x1 at the given cell, with Rotation 0 and both searched flags
			// false.
			LevelTile item = new LevelTile();
			item.TileId = TileId;
			item.TileType = TileType;
			item.ImagePath = ImagePath;
			item.Row = row;
			item.Col = col;
			item.HeightRows = 1;
			item.WidthCols = 1;
			item.OriginalHeightRows = 1;
			item.OriginalWidthCols = 1;
			item.IsClonedTile = true;
			// IsClonedTile is set before Init, so no prefab is instantiated for the clone.
			item.Init();
			return item;
		}

		private void SwitchLights(Boolean isOn, Boolean immediate)
		{
			if (isOn)
			{
				// Baked lightmaps are reapplied only when switching on.
				PrefabLightmapData lightmapData = Visual.GetComponent<PrefabLightmapData>();
				if (lightmapData != null)
				{
					lightmapData.ApplyLightmaps();
				}
			}
			// Inactive lights are included so they can be switched back on.
			Light[] ll = Visual.GetComponentsInChildren<Light>(true);
			if (ll != null && ll.Length > 0)
			{
				for (int i = 0; i < ll.Length; i ++)
				{
					Light l = ll[i];
					LevelLightSource b = l.gameObject.GetComponent<LevelLightSource>();
					// A LevelLightSource is added on first use, so every light ends up with
					// exactly one.
					if (b == null) { b = l.gameObject.AddComponent<LevelLightSource>(); }
					b.Switch(isOn, immediate);
				}
			}
		}

		
		private void SwitchParticles(Boolean isOn)
		{

			// Inactive systems are included so they can be reactivated.
			ParticleSystem[] pp = Visual.GetComponentsInChildren<ParticleSystem>(true);
			if (pp != null && pp.Length > 0)
			{
				for (int i = 0; i < pp.Length; i ++)
				{
					ParticleSystem p = pp[i];
					// The whole child object is toggled, not just emission.
					p.gameObject.SetActive(isOn);
				}
			}
		}
	}
}
