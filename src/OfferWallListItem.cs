/*
 * Fills one offer row's labels and icon and opens the offer link when the row is accepted. Awake
 * finds the child labels, sprite and icon renderer by name, so Init must run after Awake on a row
 * that has children with those names.
 */
using UnityEngine;

class OfferWallListItem : MonoBehaviour
{
    private UILabel m_titleLabel;
    private UILabel m_earnLabel;
    private UILabel m_costLabel;
    private UILabel m_descriptionLabel;
    private UISprite m_costLabelBackground;
    private MeshRenderer m_offerIcon;
    private string m_offerURL = string.Empty;

    private void Awake()
    {
        m_titleLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TitleLabel");
        m_earnLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "EarnLabel");
        m_costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
        m_descriptionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Description");
        m_offerIcon = GameObjectUtils.GetChildComponent<MeshRenderer>(transform, "GameImage");
        m_costLabelBackground = GameObjectUtils.GetChildComponent<UISprite>(transform, "SmallBackground");
    }

    public void Init(string offer_name, string publisher, string url, string description, int price, int payout, Texture offer_icon)
    {
        m_titleLabel.text = offer_name;
        m_offerURL = url;
        // Shows only free (price 0) or paid, never the amount. The cost label and its background
        // are both hidden when InAppPurchaseParams disables offer wall prices.
        if (price == 0)
        {
            m_costLabel.text = Localization.instance.Get("TEXT_OfferWall_Free");
        }
        else
        {
            m_costLabel.text = Localization.instance.Get("TEXT_OfferWall_Paid");
        }
        GameObjectUtils.SetActiveRecursively(m_costLabel.gameObject, InAppPurchaseParams.Instance().m_enableOfferWallPrices);
        GameObjectUtils.SetActiveRecursively(m_costLabelBackground.gameObject, InAppPurchaseParams.Instance().m_enableOfferWallPrices);

        // Wraps the payout in an NGUI colour tag, so a payout of 250 becomes [ff9c00]250[-], which
        // the localized format string inserts at {0}.
        string gold = string.Format("[ff9c00]{0}[-]", payout);
        m_earnLabel.text = string.Format(Localization.instance.Get("TEXT_OfferWall_GoldReward"), gold);
        m_descriptionLabel.text = description;
        // Reading renderer.material gives this renderer its own material instance, so setting the
        // icon does not change other items that share the prefab's material.
        m_offerIcon.material.mainTexture = offer_icon;
    }

    private void AcceptOffer()
    {
        Application.OpenURL(m_offerURL);
    }
}
