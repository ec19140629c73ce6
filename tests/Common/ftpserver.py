# FTP server for the tests, on 127.0.0.1: python3 ftpserver.py ROOT PORT USER PASSWORD
# SIZE is answered in ASCII mode too, since Mono's FtpWebRequest asks for it before TYPE I.
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        current_type, self._current_type = self._current_type, 'i'
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = current_type


root, port, user, password = sys.argv[1], int(sys.argv[2]), sys.argv[3], sys.argv[4]
authorizer = DummyAuthorizer()
authorizer.add_user(user, password, root, perm='elradfmwMT')
Handler.authorizer = authorizer
Handler.passive_ports = range(port + 1, port + 20)
FTPServer(('127.0.0.1', port), Handler).serve_forever()
