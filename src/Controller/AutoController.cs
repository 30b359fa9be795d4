/*
 * Runs a workflow on a device from imported files. Run parses the content of the first imported
 * item into a WorkflowModel and passes it to the device, reporting the outcome as a bool instead
 * of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Models;

namespace SMAP_Developer_Ver2.Controller;

public class AutoController(Device device, ObservableCollection<FileItem> importedObjects)
{
    #region Variables

    private readonly Device _device =
        device ?? throw new ArgumentNullException(nameof(device), "Device cannot be null");

    private readonly ObservableCollection<FileItem> _importedObjects =
        importedObjects ?? throw new ArgumentNullException(nameof(importedObjects), "File cannot be null");

    #endregion

    public async Task<bool> Run()
    {
        try
        {
            if (!_importedObjects.Any())
            {
                throw new InvalidOperationException("No imported objects available.");
            }

            // Only the first item's content is parsed, and any further imported items are ignored.
            var content = _importedObjects.First().Content;
            var wf = new Core.Workflow.WorkflowModel();

            wf.ParseWorkflow(content);
            
            _device.ExecuteWorkflow(wf);

            return true;
        }
        catch (Exception ex)
        {
            // Any failure, including an empty collection, a parse error or a device error, is
            // written to the console and returned as false.
            Console.WriteLine($"Error: {ex.Message}");
            return false;
        }
    }
}
