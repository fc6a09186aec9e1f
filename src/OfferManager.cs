/*
 * Fetches one page of offers and shows each offer's downloaded icon on the first free slot object.
 * Refresh stops pending icon downloads, hides every slot and requests page 1 from a newly added
 * R2Offerwall component. Each offer from its callback is stored in m_offers and gets its own
 * download coroutine. The icon is placed on a slot only when the download succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OfferManager : MonoBehaviour
{
    public GameObject[] m_offerSlots;

    private R2Offerwall m_offerwall;
    private List<Offer> m_offers = new List<Offer>(8);

    private class Offer
    {
        public string name = string.Empty;
        public string publisher = string.Empty;
        public string url = string.Empty;
        public string icon_url = string.Empty;
        public string description = string.Empty;
        public int price = 0;
        public Texture icon = null;
    }

    /// <summary>
    /// Each call adds another R2Offerwall component to this GameObject, and m_offers keeps entries
    /// from earlier calls.
    /// </summary>
    public void Refresh()
    {
        StopAllCoroutines();

        foreach (GameObject go in m_offerSlots)
        {
            GameObjectUtils.SetActiveRecursively(go, false);
        }

        m_offerwall = gameObject.AddComponent<R2Offerwall>();
        m_offerwall.GetOffers(1, AddNewOffer, NoOffers);
    }

    private void NoOffers()
    {
        Debug.Log("There are no offers available");
    }

    /// <summary>
    /// Stores every argument except payout, then starts the icon download.
    /// </summary>
    private void AddNewOffer(string offer_name, string publisher, string url, string icon_url, string description, int price, int payout)
    {
        Offer offer = new Offer();
        offer.name = offer_name;
        offer.publisher = publisher;
        offer.url = url;
        offer.icon_url = icon_url;
        offer.description = description;
        offer.price = price;

        m_offers.Add(offer);

        StartCoroutine(DownloadIcon(offer));
    }
    
    /// <summary>
    /// Polls once per frame until the request finishes. On error the offer stays in m_offers
    /// without an icon and no slot is filled.
    /// </summary>
    private IEnumerator DownloadIcon(Offer offer)
    {
        WWW www = new WWW(offer.icon_url);
        while (!www.isDone)
        {
            yield return 0;
        }

        if (www.error != null)
        {
            Debug.Log("Error downloading offer icon: " + www.error);
        }
        else
        {
            offer.icon = www.texture;

            AddOfferToPanel(offer);
        }
    }

    /// <summary>
    /// Slots are taken in array order, the first inactive one first; if all slots are active, the
    /// offer is not shown. Each call creates a new material with the Unlit/Texture shader.
    /// </summary>
    private void AddOfferToPanel(Offer offer)
    {
        foreach (GameObject go in m_offerSlots)
        {
            if (!go.activeInHierarchy)
            {
                GameObjectUtils.SetActiveRecursively(go, true);

                Material material = new Material(Shader.Find("Unlit/Texture"));
                material.mainTexture = offer.icon;

                MeshRenderer mr = go.GetComponent<MeshRenderer>();
                mr.material = material;

                return;
            }
        }
    }

    private void AcceptOffer(Offer offer)
    {
        Application.OpenURL(offer.url);
    }
}
