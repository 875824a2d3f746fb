using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DollRelationMap
{
    public class EncyclopediaLoading : MonoBehaviour
    {
        [SerializeField] private Encyclopedia Encyclopedia;
        [Header("ゲージ画像")] [SerializeField] private Image LoadingGaugeImage;

        /// <summary>
        /// The gauge stays at 0 until Encyclopedia is initialized, and it fills only in the
        /// Loading state.
        /// </summary>
        private IEnumerator Start()
        {
            LoadingGaugeImage.fillAmount = 0;
            while (!Encyclopedia.Initialized)
            {
                yield return null;
            }

            if (Encyclopedia.CurrentState != Encyclopedia.DisplayStates.Loading) yield break;

            while (LoadingGaugeImage.fillAmount < 1)
            {
                // Adds 0.02 per frame, so the gauge is full after about 50 frames.
                LoadingGaugeImage.fillAmount += 0.02f;
                yield return null;
            }
        }
    }
}
