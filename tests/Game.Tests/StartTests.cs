/*
 * Starting with the saved login finishes the loader at 100%, draws the player's city and fortress,
 * and sends the player id when asking for map data.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_builds_the_map_of_the_saved_player()
    {
        using var game = new Game();
        Assert.Equal("100%", Game.Text("t_loader_note"));
        Assert.Equal("Valdoro", Game.Text("obj_101/t_nome"));
        Assert.NotNull(Game.Obj("fortress_112"));
        Assert.Contains("\"player_id\":7", Game.Sent("GetInDataMap"));
    }
}
