// Stand-in for the batched sprite renderers of the in-game scene (many quads in one draw): each
// frame between BeginUpdate and EndUpdate they hand out the quads asked for and keep them; nothing
// is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIBatchSprite : MonoBehaviour
{
	public class SpriteCache
	{
	}

	public class DefaultSpriteCache : SpriteCache
	{
		public int sprIdx = -1;
		public Color color = Color.white;

		public void UpdatePosition(Vector2 pos, Vector2 size, Vector2 pivot)
		{
		}

		public void UpdateUV(UIBatchSprite batch, int index)
		{
			sprIdx = index;
		}
	}

	public struct UVSet
	{
		public Rect UV;
	}

	public UIAtlas atlas;
	public string[] SpriteNames = new string[0];
	public Vector2 SpriteDefaultPivot = new Vector2(0.5f, 0.5f);

	readonly List<SpriteCache> caches = new List<SpriteCache>();
	UVSet[] uvSets;

	public int Count { get; private set; }

	public UVSet[] UVSets {
		get {
			if (null == uvSets) ChangeSpriteNames();
			return uvSets;
		}
	}

	/** Rebuilds the UV sets after SpriteNames changed. */
	public void ChangeSpriteNames()
	{
		uvSets = new UVSet[SpriteNames.Length];
		for (int i = 0; i < SpriteNames.Length; ++i) {
			uvSets[i].UV = ToUV(atlas, atlas ? atlas.GetSprite(SpriteNames[i]) : null);
		}
	}

	public static Rect ToUV(UIAtlas atlas, UIAtlas.Sprite sprite)
	{
		if (null == sprite) return new Rect(0f, 0f, 0f, 0f);
		Texture tex = atlas ? atlas.texture : null;
		if (!tex || 0 >= tex.width || 0 >= tex.height) return sprite.outer;
		return new Rect(sprite.outer.x / tex.width, sprite.outer.y / tex.height, sprite.outer.width / tex.width, sprite.outer.height / tex.height);
	}

	protected virtual SpriteCache CreateCache()
	{
		return new DefaultSpriteCache();
	}

	public void BeginUpdate()
	{
		Count = 0;
	}

	public SpriteCache RenderSprite(int depth)
	{
		if (Count == caches.Count) caches.Add(CreateCache());
		return caches[Count++];
	}

	public void EndUpdate(int renderingOrder)
	{
	}

	public void Clear()
	{
		caches.Clear();
		Count = 0;
	}
}

public class UIBatchPolySprite : UIBatchSprite
{
	public class PolyCache : SpriteCache
	{
		public Vector2[] pos;
		public Vector2[] uv;
		public int start;
		public int count;
		public Color color = Color.white;

		public PolyCache(int vertexMax)
		{
			pos = new Vector2[vertexMax];
			uv = new Vector2[vertexMax];
		}
	}

	/** Vertices per poly: four per quad, up to three quads. */
	const int VertexMax = 12;

	protected override SpriteCache CreateCache()
	{
		return new PolyCache(VertexMax);
	}
}

/** Hands out the rendering order of the batches drawn in one frame. */
public class UIBatchSpriteSorter : MonoBehaviour
{
	const int StartRenderQueue = 3000;
	public int Order { get; private set; }

	public void BeginUpdate()
	{
		Order = StartRenderQueue;
	}

	public int UpdateRenderingOrder()
	{
		return Order++;
	}

	public void EndUpdate()
	{
	}
}
