/*
 * ES2 handler that stores a Sprite as its texture, rect, a pivot derived from its bounds, a
 * pixels-per-unit value and its name.
 */
using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
	public ES2_Sprite() : base(typeof(Sprite))
	{
		key = 31;
	}

	public override void Write(object data, ES2Writer writer)
	{
		Sprite sprite = (Sprite)data;
		writer.Write(sprite.texture);
		writer.Write(sprite.rect);
		// Normalized pivot: center 0 gives 0.5, and center -0.5 with extents 0.5 gives 1.0.
		float pivotX = -sprite.bounds.center.x / sprite.bounds.extents.x / 2f + 0.5f;
		float pivotY = -sprite.bounds.center.y / sprite.bounds.extents.y / 2f + 0.5f;
		writer.Write(new Vector2(pivotX, pivotY));
		// Texture-rect pixel width divided by world width gives pixels per unit.
		writer.Write(sprite.textureRect.width / sprite.bounds.size.x);
		writer.Write(sprite.name);
	}

	public override object Read(ES2Reader reader)
	{
		// C# evaluates arguments left to right, matching the write order.
		Sprite sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
		sprite.name = reader.Read<string>();
		return sprite;
	}
}
