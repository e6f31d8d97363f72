/*
 * Runs a start menu where the player picks a player ID and a session number from two dropdowns.
 * Start gets the shared ApplicationController, fills both dropdowns with a placeholder at index 0
 * followed by numbered entries, and clears the warning text. Every frame, once both dropdowns hold
 * a real choice, it passes the two indices to UpdateInfos and shows French instructions for a VR
 * or a PC game, depending on the boolean returned. CheckInfos calls Play only after both choices
 * are made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    private ApplicationController app;
    public Dropdown playerID, sessionID;
    public Text warningMessage;
    void Start()
    {
        app = ApplicationController.GetInstance();
        Populate(app.GetTotalPlayers(), app.GetDifferentSessions());
        warningMessage.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        int playerValue = playerID.value, sessionValue = sessionID.value;
        // Index 0 is the placeholder added by Populate, so a non-zero value equals the chosen
        // number, e.g. "Joueur 3" has value 3.
        if (playerValue != 0 && sessionValue != 0)
        {
            // This runs on every frame while both are selected; true shows the headset
            // instructions, false the PC-only ones.
            if (app.UpdateInfos(playerValue, sessionValue))
            {
                warningMessage.text = "Vous allez jouer une partie en VR. Assurez vous de bien avoir le casque Occulus Rift et la manette XBox.\n" +
                                      "Sinon demandez de l'aide à celui/celle qui organise l'expérience.";
            }
            else
            {
                warningMessage.text = "Vous allez jouer une partie sur PC (sans VR). Assurez vous de bien avoir la manette XBox et pas de casque.\n" +
                                      "Sinon demandez de l'aide à celui/celle qui organise l'expérience.";
            }
        }
    }

    public void CheckInfos()
    {
        // The same index-0 placeholder rule as in Update; either placeholder blocks Play and
        // replaces the warning.
        if (playerID.value == 0 || sessionID.value == 0)
        {
            warningMessage.text = "Veuillez indiquer votre ID de joueur et le numéro de la partie que vous vous apprétez à jouer.";
            return;
        }
        app.Play();
    }

    public void Populate(uint totalPlayers, uint differentSessions)
    {
        playerID.ClearOptions();
        List<string> playerOptions = new List<string>();
        playerOptions.Add("Selectionnez votre ID de joueur");
        // The loop counts from 1 to the total inclusive, so a total of 0 leaves only the
        // placeholder.
        for (int i=1;i<=totalPlayers;++i)
        {
            playerOptions.Add("Joueur " + i.ToString());
        }
        playerID.AddOptions(playerOptions);
        sessionID.ClearOptions();
        List<string> sessionOptions = new List<string>();
        sessionOptions.Add("Selectionnez votre partie");
        for (int i = 1; i <= differentSessions; ++i)
        {
            sessionOptions.Add("Partie " + i.ToString());
        }
        sessionID.AddOptions(sessionOptions);
    }
}
