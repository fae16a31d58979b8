/*
 * Declares three internal enums: game phases, the three hands Scissors, Rock and Paper, and round
 * outcomes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PaperRockScissors
{
    enum GameState
    {
        Start,
        Playing,
        Animating,
        EndPuzzle,
        StartGuess,
        Guessing,
        ShowResult,
        Parse,
        End
    }

    enum GuessHand
    {
        Scissors,
        Rock,
        Paper
    }

    /// <summary>
    /// Outcomes run Lose 0, Draw 1, Win 2.
    /// </summary>
    enum GuessState
    {
        Lose,
        Draw,
        Win
    }
}
