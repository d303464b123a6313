/*
 * Flies a symbol sprite onto a card's symbol. After half a second, it moves at 20 units per second
 * until it reaches the symbol's world position. Once the quest tutorial is done, it briefly
 * enlarges the card's symbol, and then it destroys itself. It is a coroutine, so callers must
 * start it with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class SymbolParticles : MonoBehaviour {

    public IEnumerator Init(int symbolType, CardObj card)
    {

        // The target is computed once from the symbol's local position through the card's
        // transform. If the card moves later, the flight still ends at the old point.
        Vector3 dest = card.transform.TransformPoint(card.symbol.transform.localPosition);

        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Match3Symbols/" + "i_" + Values.symbolNames[symbolType]);
        GetComponent<SpriteRenderer>().sortingLayerName = Util.sortingLayer7;
        GetComponent<TrailRenderer>().sortingLayerName = Util.sortingLayer6;

        yield return new WaitForSeconds(0.5f);

        while (transform.position != dest)
        {
            transform.position = Vector3.MoveTowards(transform.position, dest, 20f * Time.deltaTime);
            yield return null;
        }

        if (ServerData.Instance.my_player.questTutDone)
        {
            Vector3 orgSymbolScale = card.symbol.transform.localScale;
            // Grows the symbol by 0.2 on each axis for 0.2 seconds and then restores the saved
            // scale. For example, 1 becomes 1.2 and then returns to 1.
            card.symbol.transform.localScale = card.symbol.transform.localScale + new Vector3(0.2f, 0.2f, 0.2f);
            yield return new WaitForSeconds(0.2f);
            card.symbol.transform.localScale = orgSymbolScale;
        }
        Destroy(gameObject);
    }
}
