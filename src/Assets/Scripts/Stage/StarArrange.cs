/*
 * Places the first count star objects in a row, each step moving width - space. The row is
 * left-aligned from the first star's current x or centred on zero. align must be exactly 0 or 0.5;
 * any other value changes nothing. count must not exceed Star.Length.
 */
using UnityEngine;

public class StarArrange : Context {
    public GameObject[] Star;
    public int width;
    public int count_;

    int whileWidth;
    float startX;

    public int space = 2;

    void Start()
    {

    }

    public void SetStar(int count, float align)
    {
        //왼쪽정렬
        if (align.Equals(0.0f))
        {
            // Row width: width 30, count 3 and space 2 give 90 - 4 = 86. This branch stores the
            // width but places the stars from Star[0]'s x.
            whileWidth = width * count - (count - 1) * space;
            // Backing off half a width and adding it back keeps the first star at its own x. Later
            // stars step right by width - space.
            startX = Star[0].transform.localPosition.x - width / 2;

            for (int i = 0; i < count; i++)
            {
                Star[i].SetActive(true);

                Star[i].GetComponent<RectTransform>().localPosition = new Vector3(startX + width / 2, Star[i].GetComponent<RectTransform>().localPosition.y, Star[i].GetComponent<RectTransform>().localPosition.z);
                startX += width - space;
            }
        }
            //가운데정렬
        else if (align.Equals(0.5f))
        {
            whileWidth = width * count - (count - 1) * space;
            // Integer division: a row width of 86 gives startX -43. With width 30, the stars land
            // at -28, 0 and 28.
            startX = whileWidth / 2 * -1;

            for (int i = 0; i < count; i++)
            {
                Star[i].SetActive(true);

                Star[i].GetComponent<RectTransform>().localPosition = new Vector3(startX + width / 2, Star[i].GetComponent<RectTransform>().localPosition.y, Star[i].GetComponent<RectTransform>().localPosition.z);
                startX += width - space;
            }
        }
    }
}
