/*
 * Shares one static transaction among nested helpers: the first instance starts it on the active
 * document's database and alone commits and disposes it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

class TransactionHelper : IDisposable
{
    private bool existingTr = false;
    static Transaction tr;

    public TransactionHelper()
    {
        if (tr == null)
        {
            tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
        }
        else
        {
            existingTr = true;
        }
    }
    public Transaction CurTransaction
    {
        get { return tr; }
    }
    public void Dispose()
    {

        if (existingTr)
        {
            return;
        }
        tr.Commit();
        tr.Dispose();
        // Clearing the field lets the next helper start a fresh transaction.
        tr = null;
    }
}
