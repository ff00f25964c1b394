@echo off
rem Imports the bundled certificates into the local machine stores: the root CA into Root and
rem the server certificate into My. Runs from the folder the certificates were extracted to.
certutil -f -p CERTIFICATE_PASSWORD_PLACEHOLDER -importpfx Root WelnetorRootCA.pfx
certutil -f -p CERTIFICATE_PASSWORD_PLACEHOLDER -importpfx My WelnetorEDCServer.pfx
