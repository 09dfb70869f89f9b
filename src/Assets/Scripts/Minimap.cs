/*
 * Redraws a minimap every LateUpdate from WorldGrid.passageMap, one texture pixel per grid cell.
 * Walls are drawn only where a blocked cell borders a passable one, and the player and mobs are
 * marked on top. Start finds the references by type, and the player is looked up again each frame
 * while it is missing.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
	public Color BG_color, Floor_color, Wall_color;
    private int width, height;
	private WorldGrid WG;
	private RawImage image;
	private PlayerController PC;
	private GameManager GM;
	private Texture2D texture2D;

	private void Start()
	{
		image = GetComponent<RawImage>();
		WG = FindObjectOfType<WorldGrid>();
		GM = FindObjectOfType<GameManager>();
		PC = FindObjectOfType<PlayerController>();
	}

	private void LateUpdate()
	{
		if (!PC) PC = FindObjectOfType<PlayerController>();

		if (WG != null)
		{
			if (WG.passageMap != null)
			{
				width = WG.passageMap.GetLength(0);
				height = WG.passageMap.GetLength(1);

				// A new texture is built every frame, so the previous one is destroyed to free it.
				if (texture2D) Destroy(texture2D);
				texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
				
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						// Pixel (j, i) shows passageMap[j, i].
						Vector2 pos = new Vector2(j, i);
						texture2D.SetPixel(j, i, GetMapColor(pos));
					}
				}
				// Point filtering keeps each cell a sharp square when the image is scaled up.
				texture2D.filterMode = FilterMode.Point;
				texture2D.Apply();

				image.texture = texture2D;
			}
		}
    }

	private Color GetMapColor (Vector2 position)
	{
		Color color = new Color();

		// Edge cells always get the background colour, which also keeps the neighbour lookups
		// below inside the array.
		if (position.x < 1 || position.y < 1 || position.x >= WG.passageMap.GetLength(0) - 1 || position.y >= WG.passageMap.GetLength(1)-1)
		{
			color = BG_color;
		}
		else
		{
			// A blocked cell is drawn as wall if any of its eight neighbours is passable; blocked
			// cells surrounded only by blocked cells stay background.
			if (!WG.passageMap[(int)position.x, (int)position.y])
			{
				// WALLS
				if (WG.passageMap[(int)position.x - 1, (int)position.y] ||
					WG.passageMap[(int)position.x + 1, (int)position.y] ||
					WG.passageMap[(int)position.x, (int)position.y - 1] ||
					WG.passageMap[(int)position.x, (int)position.y + 1] ||
					WG.passageMap[(int)position.x - 1, (int)position.y - 1] ||
					WG.passageMap[(int)position.x + 1, (int)position.y + 1] ||
					WG.passageMap[(int)position.x + 1, (int)position.y - 1] ||
					WG.passageMap[(int)position.x - 1, (int)position.y + 1]
				) 
				{
					color = Wall_color;
				}
				else
				{
					// VOID
					color = BG_color;
				}
			}
			else
			{
				color = Floor_color;
			}

			// The int cast truncates positions, so a player at (4.7, 2.3) marks cell (4, 2); green
			// for the player wins over red for a mob in the same cell.
			if((int)PC.transform.position.x == position.x && (int) PC.transform.position.y == position.y)
            {
				color = Color.green;
			}
			else
			{
				foreach (var go in GM.mobsGo)
				{
					if((int)go.transform.position.x == position.x && (int)go.transform.position.y == position.y)
	                {
						color = Color.red;
					}
				}
			}
		}

		return color;
	}
}
