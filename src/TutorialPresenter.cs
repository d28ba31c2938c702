/*
 * Runs the opening tutorial. If the tutorial is already complete, it only clears the first-lobby
 * flag and closes. Otherwise it reports the AutoSync step when no step is recorded, then the
 * Reward step, and shows the card reward. It then favorites the card matching the profile's artist
 * and opens the lobby help before closing. Any step past AutoSync closes at once.
 */
using UnityEngine;
using Ext.Debugging;
using Mina.Wrapper;

namespace Quaretra
{
    public class TutorialPresenter : IPresenter
    {
        protected override void OnOpen()
        {
            if (TutorialControl.IsCompleted == true)
            {
                TutorialControl.isTutorialFisrtLobby = false;
                Close(true);
            }
            else
            {
                // A step of zero or below means none is recorded, so AutoSync is reported first.
                // If the step is already AutoSync, reporting is skipped and the Reward step
                // follows.
                if (UserControl.TutorialStep <= 0)
                {
                    LoadingIndicator.Active();
                    TutorialControl.TutorialStepComplete(TutorialStep.AutoSync, (result) =>
                    {
                        LoadingIndicator.Complete();
                        // The result is not checked; the local step advances whatever the server
                        // returns.
                        UserControl.TutorialStep = TutorialStep.AutoSync;

                        NextStep();
                    });
                }
                else if (UserControl.TutorialStep == TutorialStep.AutoSync)
                {
                    UserControl.TutorialStep = TutorialStep.AutoSync;
                    NextStep();
                }
                else
                {
                    Close(true);
                }
            }
        }

        private void NextStep()
        {
            LoadingIndicator.Active();
            TutorialControl.TutorialStepComplete(TutorialStep.Reward, (result) =>
            {
                LoadingIndicator.Complete();
                UserControl.TutorialStep = TutorialStep.Reward;
                // Marked true only on this path; a completed tutorial sets it false in OnOpen.
                TutorialControl.isTutorialFisrtLobby = true;

                ProvidePresenter.AddParam(ProvidePresenter.ViewType.Card, true, false);
                ProvidePresenter.Open(() => // 보상 UI 표시 콜백
                {
                    OnFavoriteCard();
                }, "all");
            });
        }

        private void OnFavoriteCard()
        {
            Card card = GetCard(UserControl.ProfileData.ArtistCode);
            // With no matching card, nothing further runs and the presenter stays open.
            if (card != null)
            {
                LoadingIndicator.Active();
                InventoryControl.FavoriteCard(card, (responseCode) =>
                {
                    LoadingIndicator.Complete();
                    if (responseCode == 1000)
                    {
                        TutorialHelpPresenter.Param param = new TutorialHelpPresenter.Param();
                        param.state = TutorialHelpControl.STATE.Lobby;
                        PresenterFactory.Open(PresenterFactory.Type.TutorialHelp, param, (result) =>
                        {
                            Close(true);
                        });
                    }
                    else
                    {
                        // Any code but 1000 goes to ApiExceptControl, and the presenter is not
                        // closed here.
                        ApiExceptControl.Except(responseCode);
                    }
                });
            }
        }

        private Card GetCard(short code)
        {
            // A linear scan that returns the first card, in the map's enumeration order, whose
            // data has the given artist code. It returns null if none matches.
            var e = InventoryControl.CardMap.GetEnumerator();
            while (e.MoveNext())
            {
                Card card = e.Current.Value;
                if (card.Data.ArtistCode == code)
                {
                    return card;
                }
            }

            return null;
        }
    }
}
