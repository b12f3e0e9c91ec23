/*
 * Shows a stage select grid of 18 buttons in 6 rows and 3 columns between a header and a footer.
 * Tapping a button raises selectedEvent with its stage name, and the footer's left button raises
 * backEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneSelect : MonoBehaviour {
    
    public event Action<string> selectedEvent;
    public event Action backEvent;

    private bool first;
    private GameObject[,] stage = new GameObject[6, 3];


    // Use this for initialization
    void Start () {

        Camera cam = Camera.main;
        // orthographicSize is half the view height, so the view is 3/aspect units tall and 3 units
        // wide, one unit per column.
        cam.orthographicSize = 3 / cam.aspect / 2;
        cam.transform.position = new Vector3(0, 0, -100);

        GameObject header = Util.createPrefab("select/header", this);
        Util.alignRectHeader(header);
        GameObject footer = Util.createPrefab("select/footer", this);
        Util.alignRectFooter(footer);
        GameObject background = Util.createPrefab("select/back", this);
        Util.fillRectAlignBottom(background);

        float headerSize = Util.getRectHeight(header);
        float footerSize = Util.getRectHeight(footer);
        float worldHeight = Util.getHeight() - headerSize - footerSize;
        // A button's side is 80% of a fifth of the space between header and footer, and at most
        // 0.8 units.
        float hBtnSize = Math.Min(worldHeight / 5, 1.0f) * 0.8f;

        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 3; j++) {
                // Sprites are numbered row by row from 1. Columns sit 0.5, 1.5 and 2.5 units from
                // the left edge.
                stage[i, j] = Util.createSprite("select/" + (i * 3 + j + 1), hBtnSize, hBtnSize, 
                    new Vector3(0.5f + j - Util.getWidth() / 2, -(headerSize + worldHeight / 5 / 2 + worldHeight / 5 * 0.8f * i) + Util.getHeight() / 2, -1), 
                    this.transform);
                stage[i, j].name = "stage";

                stage[i, j].AddComponent<BoxCollider2D>();
                int ii = i;
                int jj = j;
                InputHandler.registerClick(stage[i, j], "stage", () => {
                    // The name puts the column first: row index 1 and column index 2 give
                    // stage3-2, while that button's sprite is select/6.
                    selectedEvent("stage" + (jj + 1) + "-" + (ii + 1));
                });
            }
        }

        InputHandler.registerClick(footer, "left", back);
    }

    private void back() {
        backEvent();
    }

    // Update is called once per frame
    void Update () {
        if (!first) {
        }
    }

}
