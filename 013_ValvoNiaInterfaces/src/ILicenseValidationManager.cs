/*
 * Declares two validation calls. Each returns a stream of a status code paired with activation
 * data, one starting from an email and the other from a name and password model.
 */
using System;
using System.Collections.Generic;
using ValvoNia.Interfaces.Types;

namespace ValvoNia.Interfaces
{
    public interface ILicenseValidationManager
    {
        IObservable<KeyValuePair<StatusCodes, ActivateData>> Validate(string email);
        IObservable<KeyValuePair<StatusCodes, ActivateData>> ActivateFromServer(ActivateModel model);
    }
}
