using System.Linq;
using UnityEngine;
using Xunit;

// The player's scene code loads the Round scene of level 1, and a chain touched on the board is played by Round.
public class PlayerTests
{
	[Fact]
	public void RoundScenePlaysAChain()
	{
		Host.Reset();
		Player.Scenes.Install();
		Host.LoadScene("Load");
		Host.Run(0.5f);
		Base.curRound = 1;
		Base.PhasesStack.Clear();
		Base.boosterlev.Clear();
		Host.LoadScene("Round");
		Player.Program.Settle();
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Round round = Base.currentRound();
		int cols = round.countColumns;
		int[] chain = FindChain(round);
		Assert.NotNull(chain);
		int moves = Base.hudMoves().GetCountMoves();
		Assert.True(Player.Program.Chain(chain.Select(c => ((char)('a' + c % cols)).ToString() + (c / cols + 1)).ToArray()));
		Player.Program.Settle();

		Assert.Equal(moves - 1, Base.hudMoves().GetCountMoves());
		Assert.True(Base.hudTarget().GetScore() > 0);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
		Assert.All(round.cells, c => Assert.NotNull(c.curObjLayers[1]));
	}

	// three same fruits, each a neighbour (8 directions) of the one before
	static int[] FindChain(Round r)
	{
		int n = r.cells.Length;
		for (int a = 0; a < n; a++)
			for (int b = 0; b < n; b++)
				for (int c = 0; c < n; c++)
					if (a != b && b != c && a != c && Same(r, a, b) && Same(r, b, c) && Near(r, a, b) && Near(r, b, c))
						return new[] { a, b, c };
		return null;
	}

	static bool Same(Round r, int a, int b)
	{
		GameObject x = r.cells[a].curObjLayers[1], y = r.cells[b].curObjLayers[1];
		return x != null && y != null && x.GetComponent<ChipBehaviour>().SubtypeChip > 0
			&& x.GetComponent<ChipBehaviour>().SubtypeChip == y.GetComponent<ChipBehaviour>().SubtypeChip;
	}

	static bool Near(Round r, int a, int b)
	{
		return System.Math.Abs(r.cells[a].row - r.cells[b].row) <= 1 && System.Math.Abs(r.cells[a].column - r.cells[b].column) <= 1;
	}
}
