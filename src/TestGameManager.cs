/*
 * Builds a fixed 10 by 10 map: grid sectors, neighbour links, terrain in bands and four towns at
 * 0,0, 3,3, 7,7 and 9,9. Those four are the only tiles the tests hand to players as towns. It then
 * finishes UI setup, centres the camera on 5,5 and turns sound off.
 */
using UnityEngine;

public class TestGameManager : GameManager
{
    public TestGameManager() : base ()
    {
    }

    public override void generateMap()
    {
        context.MapHeight = 10;
        context.MapWidth = 10;
        for (float y = 0; y < context.MapHeight; y++)
        {
            for (float x = 0; x < context.MapWidth; x++)
            {
                context.gridManager.createGridSector(x, y);
            }
        }
        // Neighbours are computed only after every sector exists, so this call must follow the
        // creation loops.
        context.gridManager.calculateNeighbours();

        GameObject[,] tiles = context.gridManager.tiles;

        for (int row = 0; row < 10; row++)
        {
            for (int col = 0; col < 10; col++)
            {
                string terrain_type = string.Empty;
                
                // Row 8, columns 0 and 1, is Water. Otherwise rows 0 to 2 are Fields, 3 to 5
                // Forest, 6 and 7 Hills, and the rest of rows 8 and 9 Mountains.
                if(row == 8 && col <= 1) {
                  terrain_type = "Water";
                } else if (row < 3){
                  terrain_type = "Fields";
                } else if (row < 6) {
                  terrain_type = "Forest";
                } else if (row < 8){
                  terrain_type = "Hills";
                } else {
                  terrain_type = "Mountains";
                }
                context.gridManager.setTerrainOnSector(tiles[row, col], terrain_type);
            }
        }

        context.townManager.createTown(new Vector2(0, 0), 10000);

        context.townManager.createTown(new Vector2(3, 3), 50000);

        context.townManager.createTown(new Vector2(7, 7), 10000);

        context.townManager.createTown(new Vector2(9, 9), 90000);

        context.uiManager.postMapGen();

				//hide message window
				context.uiManager.hide("MessageScrollView");

        //center camera over 5,5
        GameObject tile = context.gridManager.getTileAtPos(5, 5);
        context.uiManager.moveCameraTo(tile.transform.position);

        SoundManager.instance.playSounds = false;
    }
}
