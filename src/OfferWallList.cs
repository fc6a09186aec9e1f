/*
 * Fills a grid with offer items one page at a time, downloading each icon before its item is
 * added. GetOffers starts at the configured page. Refresh clears the grid, shows a loading message
 * and asks the R2Offerwall component for that page. Each offer callback starts a download
 * coroutine, and a shared flag lets only one download run at a time. GetMoreOffers switches
 * between pages 1 and 2, and the support button is shown only on page 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class OfferWallList : MonoBehaviour
{
    public GameObject m_offerWallItem;
    public GameObject m_moreOffersButton;
    public GameObject m_supportButton;
    public UILabel m_offerwallMessage;

    private SRUIGrid m_grid;
    private R2Offerwall m_offerwall;
    private bool m_downloadBaton = false;
    private int m_offerPage = 1;

    private void Awake()
    {
        m_grid = gameObject.GetComponent<SRUIGrid>();
        m_offerwall = gameObject.AddComponent<R2Offerwall>();
        enabled = false;
    }

    public void GetOffers()
    {
        GameObjectUtils.SetActiveRecursively(m_moreOffersButton, InAppPurchaseParams.Instance().m_enableOfferWallMoreButton);
        m_offerPage = InAppPurchaseParams.Instance().m_offerWallStartPage;
        Refresh();
    }

    private void GetMoreOffers()
    {
        if (InAppPurchaseParams.Instance().m_enableOfferWallMoreButton == false)
        {
            return;
        }
        // Page 1 becomes 2, and any other value, including 2, becomes 1.
        m_offerPage = m_offerPage == 1 ? 2 : 1;
        Refresh();
    }

    private void Refresh()
    {
        // Stopping the coroutines can cancel the download that holds the baton, so the flag is
        // reset here to let the new downloads start.
        StopAllCoroutines();
        m_downloadBaton = false;
        m_offerwallMessage.gameObject.SetActive(true);
        m_offerwallMessage.text = Localization.instance.Get("TEXT_Loading_Loading");
        m_grid.DestroyItems();
        m_offerwall.GetOffers(m_offerPage, AddNewOffer, NoOffers);

        GameObjectUtils.SetActiveRecursively(m_supportButton, m_offerPage == 2);
    }

    private void NoOffers()
    {
        m_offerwallMessage.gameObject.SetActive(true);
        m_offerwallMessage.text = Localization.instance.Get("TEST_OfferWall_NoOffers");
    }

    private void AddNewOffer(string offer_name, string publisher, string url, string icon_url, string description, int price, int payout)
    {
        StartCoroutine(DownloadIcon(offer_name, publisher, url, icon_url, description, price, payout));
    }

    private void GetSupport()
    {
        string url = "http://api.sponsorpay.com/support?appid=YOUR_APP_ID&feed=on&uid=" + R2Settings.Instance().AppUid();
        Application.OpenURL(url);
    }

    private IEnumerator DownloadIcon(string offer_name, string publisher, string url, string icon_url, string description, int price, int payout)
    {
        // Waits a frame at a time while another download holds the baton, then takes it. The baton
        // is released as soon as this request finishes, whether or not it failed, and before the
        // item is built.
        while (m_downloadBaton)
        {
            yield return 0;
        }
        m_downloadBaton = true;

        WWW www = new WWW(icon_url);
        while (!www.isDone)
        {
            yield return 0;
        }

        m_downloadBaton = false;

        if (www.error != null)
        {
            Debug.Log("Error downloading offer icon: " + www.error);
        }
        else
        {
            m_offerwallMessage.gameObject.SetActive(false);

            // Hide description on page 1
            if (m_offerPage == 1)
            {
                description = string.Empty;
            }

            // Items join the grid in download-completion order at this list's position and
            // rotation, and the next Refresh removes them through DestroyItems.
            GameObject offerItemGO = Instantiate(m_offerWallItem, transform.position, transform.rotation) as GameObject;
            m_grid.AddItem(offerItemGO.transform);
            OfferWallListItem item = offerItemGO.GetComponent<OfferWallListItem>();
            item.Init(offer_name, publisher, url, description, price, payout, www.texture);

            // Reposition the grid
            m_grid.repositionNow = true;
        }
    }
}
