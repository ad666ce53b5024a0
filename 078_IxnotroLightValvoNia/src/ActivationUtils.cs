/*
 * Talks to the licence server over HTTP for two account checks. ActivateFromServer posts name,
 * password and brand id as JSON in a form field to the activate address. Validate posts the
 * encrypted email to the derived getname address. Both run the blocking WebClient call on a new
 * thread, decode the UTF-8 JSON reply into LiResponse, cast its code to StatusCodes and, in demo
 * mode, turn noActivationsLeft into success. Only success and notVerified produce an ActivateData,
 * with Active or NeedConfirmation as its state.
 */
using Ixnotro.Common.Utils;
using Ixnotro.Light.ValvoNia.Models;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization.Json;
using System.Text;
using UtilsCommon;
using UtilsDisposables;


namespace Ixnotro.Light.ValvoNia
{
    public class ActivationUtils : ILicenseValidationManager
    {
        /// <summary>
        /// When true, both requests treat the server's noActivationsLeft code as success, so a demo
        /// account keeps working after its activations run out.
        /// </summary>
        private readonly bool _demo;


        private string ActivateUrl { get; }

        public int BrandId { get; }

        private string ValidateUrl { get; }

        public ActivationUtils(string activateUri, int brandId, bool demo)
        {
            _demo = demo;
            ActivateUrl = activateUri;
            BrandId = brandId;
            // Derived from the activate address, so an activateUri of X/activate gives
            // X/activate/getname for Validate.
            ValidateUrl = activateUri + "/getname";
        }

        public IObservable<KeyValuePair<StatusCodes, ActivateData>> ActivateFromServer(ActivateModel model)
        {
            Loggers.LoggerEx.Log("Activate " + model.Name);
            // Return(0) only supplies one tick so the Select body runs on a fresh thread when
            // subscribed; each subscription sends a new request and yields one pair.
            return Observable.Return(0).ObserveOnSafe(new NewThreadScheduler())
                .Select((int _) =>
                {
                    var ret = StatusCodes.unknown;
                    var dataObj = new LiRequest
                    {
                        username = model.Name,
                        password = model.Password,
                        brand_id = BrandId,
                    };
                    try
                    {
                        using (var wb = new WebClient())
                        {
                            NameValueCollection data = new NameValueCollection();

                            // The request object is serialised to JSON and sent as the value of a
                            // single form field named data, not as the raw request body.
                            var ms = new DataContractJsonSerializer(typeof(LiRequest));
                            using (var memstream = new MemoryStream())
                            {
                                ms.WriteObject(memstream, dataObj);
                                // Rewinding is needed because WriteObject leaves the position at
                                // the end; without it ReadToEnd would return nothing.
                                memstream.Position = 0;
                                var sr = new StreamReader(memstream);
                                data["data"] = sr.ReadToEnd();
                            }


                            byte[] response = wb.UploadValues(ActivateUrl, "POST", data);

                            var strRes = Encoding.UTF8.GetString(response);
                            var resObj = strRes.DeSerializeJson<LiResponse>();
                            // The numeric code is cast without a range check, so a code with no
                            // StatusCodes member passes through as its raw value.
                            ret = (StatusCodes)resObj.code;
                            if (_demo)
                            {
                                if (ret == StatusCodes.noActivationsLeft)
                                {
                                    ret = StatusCodes.success;
                                }
                                Loggers.LoggerEx.Log("DEMO ACCOUNT");
                            }

                            // notVerified still yields account data, but with NeedConfirmation
                            // instead of Active, so callers can tell an unconfirmed account from a
                            // refused one.
                            if (ret == StatusCodes.success || ret == StatusCodes.notVerified)
                            {
                           
                                var dataRet = new ActivateData
                                    (model.Name,
                                    resObj.user.name, model.Password, resObj.user.GetStringId(),
                                    ret == StatusCodes.success ? LicenseLightStates.Active : LicenseLightStates.NeedConfirmation
                                );
                                return new KeyValuePair<StatusCodes, ActivateData>(ret, dataRet);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        e.Log();
                        ret = StatusCodes.unknown;
                    }
                    return new KeyValuePair<StatusCodes, ActivateData>(ret, null);
                }
                , e => e.Log());
        }

        public IObservable<KeyValuePair<StatusCodes, ActivateData>> Validate(string email)
        {
            Loggers.LoggerEx.Log("Validate " + email);

            // A one-item replay subject lets a caller that subscribes after the reply still
            // receive it; the request starts at once, not on subscription.
            var ret = new ReplaySubject<KeyValuePair<StatusCodes, ActivateData>>(1);
            NewThreadScheduler.Default.Schedule(() =>
            {

                var eRet = StatusCodes.unknown;
                try
                {
                    using (var wb = new WebClient())
                    {
                        // The email is passed through EncryptAes and the ASCII bytes of that text
                        // form the whole POST body.
                        var enEmail = email.EncryptAes();
                        var response = wb.UploadData(ValidateUrl, Encoding.ASCII.GetBytes(enEmail));
                        string responseInString = Encoding.UTF8.GetString(response);
                        Loggers.LoggerEx.Log("Validate return: " + responseInString);

                        var resObj = responseInString.DeSerializeJson<LiResponse>();
                        eRet = (StatusCodes)resObj.code;
                        if (_demo)
                        {
                            if (eRet == StatusCodes.noActivationsLeft)
                            {
                                eRet = StatusCodes.success;
                            }
                            Loggers.LoggerEx.Log("DEMO ACCOUNT");
                        }
                        if (eRet == StatusCodes.success || eRet == StatusCodes.notVerified)
                        {
                            // Only the email is known here, so it fills the name slot and the
                            // password is left empty.
                            var dataRet = new ActivateData
                                (email,
                                resObj.user.name, "", resObj.user.GetStringId(),
                                eRet == StatusCodes.success ? LicenseLightStates.Active : LicenseLightStates.NeedConfirmation
                            );

                            // Only success or notVerified pushes a value; other codes and
                            // exceptions are only logged, and the subject never completes.
                            ret.OnNext(new KeyValuePair<StatusCodes, ActivateData>(eRet, dataRet));
                        }

                    }
                }
                catch (Exception e)
                {
                    e.Log();
                }
            });

            return ret;
        }

    }
}
