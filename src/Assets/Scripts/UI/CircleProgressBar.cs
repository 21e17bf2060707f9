/*
 * Builds a ring of bar pieces around a circular group and lights the first few to show a level.
 * Start fills the ring from the group's width, and setProgress must come after Start because it
 * reads the list that Start fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircleProgressBar : MonoBehaviour
{
    public Text progressLabel;
    public GameObject barPrefab;
    public GameObject groupProgressBar;

    private const float defaultRadius = 196f;

    private float radius;
    private int numberBar = 10;

    List<GameObject> listProgressBar = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        radius = groupProgressBar.GetComponent<RectTransform>().rect.width / 2;
        for (int i = 0; i < numberBar; i++)
        {
            // Angles step clockwise from the top, offset by half a slot: with 10 pieces, piece 0
            // sits at 72° and piece 1 at 36°.
            float angle = 90 - 360 * (i + 0.5f) / numberBar;
            addBarPiece(angle);
        }
    }

    private void addBarPiece(float angle)
    {
        GameObject barPiece = Instantiate(barPrefab, groupProgressBar.transform);
        Transform barTransform = barPiece.transform;
        var barTransformPosition = barTransform.localPosition;

        // Scales pieces against a 196 reference radius, so a radius of 98 gives half size.
        float preset = radius / defaultRadius;
        barTransform.localScale = new Vector3(preset, preset);

        barTransform.localPosition = new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad),
            radius * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
        // A piece at the top (90°) keeps the prefab's rotation, and the others turn with their
        // place on the ring.
        barTransform.eulerAngles = new Vector3(barTransform.eulerAngles.x,
            barTransform.eulerAngles.y, angle - 90f);

        listProgressBar.Add(barPiece);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setProgress(int level)
    {
        // Clamps level to 0..numberBar, so level 3 lights pieces 0 to 2.
        if (level < 0) { level = 0; }
        if (level > numberBar) { level = numberBar; }
        progressLabel.GetComponent<Text>().text = level.ToString();
        for (int i = 0; i < numberBar; i++)
        {
            GameObject barPiece = listProgressBar[i];
            bool state = true;
            if (i > level - 1)
            {
                state = false;
            }
            barPiece.GetComponent<ProgressBarPiece>().setActiveState(state);
        }
    }

}
